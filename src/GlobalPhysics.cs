/*
 * Ties the ball's physic material and world gravity to three UI sliders and records a saved step
 * when the user moves one. Slider values are used directly for bounciness and friction. Initialise
 * resets material and sliders to 0.5 and applies them without saving; while VBRGlobal.bRunLinker
 * is set the sliders are left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalPhysics : MonoBehaviour {

	public Rigidbody Ball;
	public PhysicMaterial BallMaterial;
	public PlayerControl oPlayerControl;
	public Slider BounceSlider, FrictionSlider, GravitySlider;
	public Scrollbar BounceScroll, FrictionScroll, GravityScroll;

	// Use this for initialization
	public void Initialise () {
		BallMaterial.bounciness = 0.5f;
		BallMaterial.staticFriction = 0.5f;
		BallMaterial.dynamicFriction = 0.5f;
        if (!VBRGlobal.bRunLinker)

		{
				FrictionSlider.value = 0.5f;
				BounceSlider.value = 0.5f;
				GravitySlider.value = 0.5f;
		}
		
		ChangeBallBounciness(false);
		ChangeBallFriction(false);
		ChangeGravity(false);
	}

	public void RefreshScrollBars()
	{
        if (!VBRGlobal.bRunLinker)
        {
            BounceSlider.value = BallMaterial.bounciness;
            FrictionSlider.value = BallMaterial.staticFriction;
            // Inverts the gravity mapping, e.g. a gravity of -9.8 shows as 0.5.
            GravitySlider.value = -(Physics.gravity.y) / 19.6F;
        }
	}
	
	public void ChangeBallBounciness(bool a_bFromUser)
	{
        if (!VBRGlobal.bRunLinker)
        {
            BallMaterial.bounciness = BounceSlider.value;
            if (a_bFromUser)
            {
                oPlayerControl.SaveStep(true);
            }
        }
	}
	
	public void ChangeBallFriction(bool a_bFromUser)
	{
        if (!VBRGlobal.bRunLinker)
        {
            BallMaterial.dynamicFriction = FrictionSlider.value;
            BallMaterial.staticFriction = FrictionSlider.value;
            if (a_bFromUser)
            {
                oPlayerControl.SaveStep(true);
            }
        }
	}
	
	public void ChangeGravity(bool a_bFromUser)
	{
        if (!VBRGlobal.bRunLinker)
        {
            // Maps the slider to a downward pull of up to 19.6 and never weaker than 0.1, e.g. 0.5
            // gives -9.8 and 0 gives -0.1.
            Physics.gravity = new Vector3(0, Mathf.Min(-0.1f, -GravitySlider.value * 19.6F), 0);
            if (a_bFromUser)
            {
                oPlayerControl.SaveStep(true);
            }
        }
	}
}
