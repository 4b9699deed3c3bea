/*
 * Gives T a lazily found, cached instance: the first active T in the scene, or null with a logged
 * error.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	
	public static T Instance
	{
		get
		{
			if( instance == null ) {
				instance = (T)FindObjectOfType(typeof(T));
				
				if( instance == null ){
					Debug.LogError( typeof(T) + "is nothing" );
				}
			}
			
			return instance;
		}
	}
}
