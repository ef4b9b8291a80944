using System;
using UnityEngine;

public class CommonSetting : MonoBehaviour
{	
	public float x = 0;
	public float y = 0;
	public float z = 0;

	public bool isCameraFollow = false;
	public bool isAutoAddCollision = false;

	[NonSerialized]public float minTime = 0.001f;	
	public SpriteRenderer SR;
	Vector2 v;
	
	void Start()
	{	
		if(isAutoAddCollision)
		{
			// Any existing box collider is removed first, so the object ends up with exactly one
			// newly added collider.
			if(gameObject.GetComponent<BoxCollider2D>() != null)
				Destroy(gameObject.GetComponent<BoxCollider2D>());

			gameObject.AddComponent<BoxCollider2D>();
		}

		// Pixel offsets x and y are measured from a top-left origin; y is subtracted because it
		// grows downward. Example: y=200 with PixelToUnits=100 gives BaseTopLeftY-2.
		v = new Vector2(Global.BaseTopLeftX + x / Global.PixelToUnits, 
		                 Global.BaseTopLeftY - y / Global.PixelToUnits);
		transform.position = new Vector3(v.x,v.y,z);

	}

	void Update()
	{	
		v = new Vector2(Global.BaseTopLeftX + x / Global.PixelToUnits, 
		                 Global.BaseTopLeftY - y / Global.PixelToUnits);
		if(isCameraFollow)
		{
			// Adding the camera's y keeps the object at a fixed vertical screen position.
			v.y += Camera.main.transform.position.y;
		}
		transform.position = new Vector3(v.x,v.y,z);
	}
}
