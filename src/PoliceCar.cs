/*
 * Runs a police car whose life drains 2.5 per second while the game is playing and further through
 * Damaged. Below 30 a smoke effect is attached once, and below zero the car is destroyed once. A
 * life gauge is created under the game UI, pointed at this car through Show3DEffect, and filled to
 * life / 100. Every second a coroutine makes the car kinematic and gravity-free while its renderer
 * is off screen, and hides the gauge then too.
 */
using UnityEngine;
using System.Collections;

public class PoliceCar : Vehicle
{
    private Renderer myRenderer;

    private Rigidbody myRigidBody;
    private GameObject gaugeObj;
    private UITexture gauge;

    private bool damaged;
    private bool destroyed;
    private float life = 100f;

    public override void Start()
    {
        base.Start();
        // Starts already moving at speed 10.
        this.realSpeed = 10f;
        this.myRenderer = this.GetComponentInChildren<Renderer>();
        this.myRigidBody = this.GetComponentInChildren<Rigidbody>();
        this.gaugeObj = Instantiate(Resources.Load("Prefab/Effect/Gauge")) as GameObject;
        this.gaugeObj.transform.parent = PlayManager.Instance.gameUI.transform;
        this.gaugeObj.transform.localPosition = Vector3.zero;
        this.gaugeObj.transform.localRotation = Quaternion.identity;
        this.gaugeObj.transform.localScale = Vector3.one;
        Show3DEffect show3dEffect = this.gaugeObj.GetComponent<Show3DEffect>();
        show3dEffect.target = this.gameObject;
        show3dEffect.myCamera = PlayManager.Instance.uiCamera;
        show3dEffect.gameCamera = PlayManager.Instance.targetCamera.myCamera;

        this.gauge = this.gaugeObj.transform.Find("gauge").GetComponent<UITexture>();

        StartCoroutine(ToggleKinematic());
    }

    public override void OnGameOver()
    {
        base.OnGameOver();
        GameObject.Destroy(this.gaugeObj);
    }

    public override void SetNewGame()
    {
        base.SetNewGame();
    }

    public override void Update()
    {
        base.Update();

        if (PlayManager.Instance.State == GAME_STATE.PLAYING)
        {
            // Without hits, 100 life lasts 40 seconds, and smoke appears after 28.
            DecreaseLife(Time.deltaTime * 2.5f);
        }
    }

    public void Damaged(float amount)
    {
        DecreaseLife(amount);
    }

    private void DecreaseLife(float amount)
    {
        this.life -= amount;
        // Below zero only; a life of exactly 0 is not destroyed until the next hit or tick. The car
        // is destroyed once; later ticks and hits in the five seconds before it goes change nothing.
        if (this.life < 0f && !this.destroyed)
        {
            this.life = 0f;
            this.destroyed = true;
            Destroyed();
        }
        if (!this.damaged && this.life < 30f)
        {
            this.damaged = true;
            GameObject prefab = Resources.Load("Prefab/Effect/FX_Smoke") as GameObject;
            prefab = Instantiate(prefab) as GameObject;
            prefab.transform.parent = this.transform; 
            prefab.transform.localPosition = Vector3.zero + Vector3.up * 2f;
            prefab.transform.localRotation = Quaternion.identity;
        }

        // Fill tracks life directly; life 45 gives 0.45.
        this.gauge.fillAmount = this.life * 0.01f;
    }

    private void Destroyed()
    {
        StartCoroutine(IDestroyed());
    }

    private IEnumerator IDestroyed()
    {
        AIFollow ai = this.GetComponent<AIFollow>();
        // Stops pathing and tells PlayManager at once, then removes the gauge and the car after 5
        // seconds.
        ai.canMove = false;
        ai.canSearch = false;
        PlayManager.Instance.DestroyPoliceCar(this);
        this.GetComponent<AudioSource>().enabled= false;

        yield return new WaitForSeconds(5f);

        GameObject.Destroy(this.gaugeObj);
        GameObject.Destroy(this.gameObject);
    }


    private IEnumerator ToggleKinematic()
    {
        while (true)
        {
            // Off-screen cars skip physics. The null check covers the gauge after OnGameOver
            // destroys it, since Unity compares destroyed objects equal to null.
            this.myRigidBody.useGravity = this.myRenderer.isVisible;
            this.myRigidBody.isKinematic = !this.myRenderer.isVisible;

            if (this.gaugeObj != null)
            {
                this.gaugeObj.SetActive(this.myRenderer.isVisible);
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
