using UnityEngine;

public class DestroySelf : MonoBehaviour {
	public float fSeconds;
	float fInitialSeconds;
	float fIncrement;
	float fInitial;
	Transform tTransform;

	void Start()
	{
		tTransform = transform;
		fInitialSeconds = fSeconds;
		fInitial = tTransform.localScale.x;
		// Rate per second for x and z that is back at the start size halfway; e.g. a start x of 2
		// over 4 seconds gives 1 per second.
		fIncrement =  fInitial / (fSeconds / 2);
		// x and z start at zero, grow during the first half of fSeconds, then shrink until the
		// object is destroyed.
		tTransform.localScale = new Vector3(0, tTransform.localScale.y, 0);
	}

	void Update () {
		fSeconds -= Time.deltaTime;

		if(fSeconds <= fInitialSeconds/2)
		{
			tTransform.localScale = new Vector3(tTransform.localScale.x-(fIncrement * Time.deltaTime), tTransform.localScale.y, tTransform.localScale.z-(fIncrement * Time.deltaTime));
		}
		else{
			tTransform.localScale = new Vector3(tTransform.localScale.x+(fIncrement * Time.deltaTime), tTransform.localScale.y, tTransform.localScale.z+(fIncrement * Time.deltaTime));
		}

		if (fSeconds <= 0) {

			Destroy (gameObject);		    
		}
	}

}
