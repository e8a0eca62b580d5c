/*
 * Handles Unity's application focus, pause and quit messages, which do nothing here.
 */
using UnityEngine;

public class AuxiliarySupport : MonoBehaviour
{
	private void OnApplicationFocus(bool onFocus)
	{
		if (onFocus) 
		{
		}
	}
	
	private void OnApplicationPause(bool onPause)
	{
		if (onPause) 
		{
		}
	}
	
	private void OnApplicationQuit()
	{
	}
}
