using UnityEngine;

/// <summary>
/// Turns the wheel of a WaterWheel or SpinningSpool piece.
/// </summary>
public class WaterWheelBehaviour : MonoBehaviour
{
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public Vector3 eulerAngleVelocity;
	public Transform tWheel;

	void FixedUpdate()
	{
		tWheel.Rotate(eulerAngleVelocity * Time.fixedDeltaTime);
	}
}
