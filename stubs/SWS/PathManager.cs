// Stand-in for Simple Waypoint System's PathManager: a path given by waypoint transforms.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;

        /// <summary>The waypoint positions in world space, or local ones when local is true.
        /// Without wired waypoints the children of the path object are its waypoints.</summary>
        public Vector3[] GetPathPoints(bool local = false)
        {
            Transform[] points = waypoints;
            if (points == null || points.Length == 0)
            {
                points = new Transform[transform.childCount];
                for (int i = 0; i < points.Length; i++) points[i] = transform.GetChild(i);
            }
            Vector3[] result = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
                result[i] = local ? points[i].localPosition : points[i].position;
            return result;
        }
    }
}
