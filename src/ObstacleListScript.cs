/*
 * Holds an array of GameObjects assigned in the inspector.
 */
using UnityEngine;

public class ObstacleListScript : MonoBehaviour
{
    public GameObject[] obj;


    void Start()
    {
    }

    void Update()
    {
    }
}
