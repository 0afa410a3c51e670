// Stand-in for the bike kit's camera script: it holds the bike and the rider it follows.
using UnityEngine;

public class BikeCamera : MonoBehaviour
{
    public Transform target;
    public Transform BikerMan;
}
