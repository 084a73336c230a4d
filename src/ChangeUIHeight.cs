/*
 * Raises this object by 20 units when the screen is taller than 4.5 inches, measured as pixels
 * over dpi.
 */
using UnityEngine;

public class ChangeUIHeight : MonoBehaviour 
{
	void Start () 
	{
		Transform tr = gameObject.transform;
		float height = Screen.height / Screen.dpi;
		if( height > 4.5f )
		{
			tr.localPosition = new Vector3( 0, 20.0f, 0 );
		}
		else
		{
			tr.localPosition = new Vector3( 0, 0, 0 );
		}
	}
}
