/*
 * On start, waits one second, hides the target, then shows it again one second later.
 */
using UnityEngine;
using System.Collections;

public class EnableTarget : MonoBehaviour 
{
	public GameObject _target;
	
	IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		_target.SetActive(false);
		yield return new WaitForSeconds(1f);
		_target.SetActive(true);
	}
}
