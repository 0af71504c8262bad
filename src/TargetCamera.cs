/*
 * Follows a target in third person. Each physics step chooses offsets from the player's state and
 * posType, places the camera behind, above and beside the target, adjusts that position for walls,
 * and damps toward it. Awake and TargetingImmediate both snap to a fixed starting offset. The
 * offsets and the SmoothDamp velocity persist between frames.
 */
using UnityEngine;

public partial class TargetCamera : MonoBehaviour {


	/// <summary>
	/// Roughly the time SmoothDamp takes to reach the desired position.
	/// </summary>
	const float camSmoothDampTime = 0.2f;
    public Camera myCamera;
	public GameObject target;
    LayerMask avoidLayerMask; 				//카메라 가려지는 부분 담을 레이어

    public CAMERA_POS_TYPE posType;
    
    /// <summary>
    /// Overwritten in FixedUpdate; when no branch matches, the previous frame's values carry over.
    /// </summary>
    float distanceSide = 0;
    float lookAtY = 3;
    float distanceUp = 15; 					//캐릭터에서 카메라위치까지의 y값 
    float distanceAway = 15; 				//캐릭터에서 카메라위치까지의 z값
    Vector3 velocityCamSmooth = Vector3.zero;
	
    public Color[] backgroundColors;

	void Awake()
	{
		transform.position = target.transform.position - target.transform.forward * 20 + Vector3.up * 25 ;

        myCamera = GetComponent<Camera>();
    }

	void Start () {
		avoidLayerMask = 1 << LayerMask.NameToLayer ("Building");
	}
	
	void FixedUpdate () {

        bool isFallIntoWater = PlayManager.Instance.player.FallIntoWater;
        bool isArrested = PlayManager.Instance.IsArrested;

        // This case changes only the offsets and keeps whatever fieldOfView was last set.
        if (isFallIntoWater || isArrested)
        {
            distanceUp = 30;
            distanceAway = 5;
            distanceSide = 20;
        }
        else if (posType == CAMERA_POS_TYPE.NORMAL)
        {
            myCamera.fieldOfView = 45;
            distanceUp = 25;
            distanceAway = 20;
            distanceSide = 0;
        }
        else if (posType == CAMERA_POS_TYPE.LOW)
        {
            myCamera.fieldOfView = 50;
            distanceUp = 7;
            distanceAway = 10;
            distanceSide = 0;
        }

        Vector3 lookAtPos = target.transform.position + Vector3.up * lookAtY;
        // With the target at the origin facing +z in NORMAL mode, camPos is (0, 25, -20) and
        // lookAtPos is (0, 3, 0).
        Vector3 camPos = target.transform.position - target.transform.forward * distanceAway + Vector3.up * distanceUp + target.transform.right * distanceSide;

        // camPos is passed by ref, so the wall check can replace it before smoothing.
        CompensateForWalls(lookAtPos, ref camPos); // 레이어 벽체 체크해 카메라 위치 조정
        // velocityCamSmooth is carried across calls by ref, which keeps the damping continuous
        // from frame to frame.
        SmoothPosition(transform.position, camPos); // 카메라 부드럽게 이동하기위한 함수

		// Aims after moving, so the camera faces the look point from its smoothed position.
		transform.LookAt(lookAtPos);
	}

	public void TargetingImmediate()
	{
		transform.position = target.transform.position - target.transform.forward * 20 + Vector3.up * 25 ;
		transform.LookAt(target.transform.position + target.transform.up * 3f);
		// Random.Range with ints excludes the upper bound, so any index in the array can be
		// chosen; an empty array throws.
		myCamera.backgroundColor = backgroundColors[Random.Range(0, backgroundColors.Length)];
	}


    /*-------------------------카메라 부드럽게 이동-----------------------*/
    void SmoothPosition(Vector3 fromPos, Vector3 toPos)
    {
        // Making a smooth transition between camera's current position and the position it wants to be in
        transform.position = Vector3.SmoothDamp(fromPos, toPos, ref velocityCamSmooth, camSmoothDampTime);
    }

}
