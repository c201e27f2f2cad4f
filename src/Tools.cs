/*
 * Returns the main orthographic camera's visible height (twice its size) and width (height times
 * aspect) in world units.
 */
using UnityEngine;

public class Tools : MonoBehaviour
{
	public Tools()
	{
	}

	public static float GetCameraHeight()
	{
		return 2f * Camera.main.orthographicSize;
	}
	
	public static float GetCameraWidth()
	{
		return GetCameraHeight() * Camera.main.aspect;
	}
}
