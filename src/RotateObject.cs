/*
 * Spins Target every frame about its local negative X axis at RotationSpeed degrees per second,
 * scaled by frame time so the speed does not depend on frame rate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class RotateObject : MonoBehaviour
{
    public GameObject Target;
    public float RotationSpeed = 1.0f;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Target.transform.Rotate(Vector3.left * (RotationSpeed * Time.deltaTime));
    }
}
