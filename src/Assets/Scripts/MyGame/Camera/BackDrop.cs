/*
 * Sets its object's scale once in Awake: X is the screen's pixel width divided by 7, Y is 100 and
 * Z is 0.
 */
using UnityEngine;

public class BackDrop : MonoBehaviour
{
	void Awake()
	{
		transform.localScale = new Vector3(Screen.width / 7f, 100, 0);
	}
}
