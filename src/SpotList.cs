using UnityEngine;

/// <summary>
/// The riders (one per bike), the crane levels' spots, and the bike camera object that crane
/// levels hide.
/// </summary>
public class SpotList : MonoBehaviour
{
    public GameObject[] pelvis;
    public GameObject[] level3spots, level6spots, level9spots, level10spots;
    public GameObject BikeCamera;
}
