using UnityEngine;

/// <summary>
/// Per-piece materials that PieceControl swaps for rest, selection and intersection.
/// </summary>
public class PieceMaterialStorage : MonoBehaviour 
{

	public Material Default;
	public Material Selected;
	public Material Intersecting;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
