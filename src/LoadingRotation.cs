/*
 * Spins a UI element clockwise by 45 degrees about every 0.07 s while it is enabled, which is
 * eight steps per turn. OnDisable stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingRotation : MonoBehaviour {

    private RectTransform rt;

	// Use this for initialization
	void Start () {
        rt = GetComponent<RectTransform>();

        // Start runs after OnEnable on first activation, so stopping by name first leaves only one
        // AutoRotate loop running.
        StopCoroutine("AutoRotate");
        StartCoroutine("AutoRotate");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnDisable()
    {
        StopCoroutine("AutoRotate");
    }

    private void OnEnable()
    {
        rt = GetComponent<RectTransform>();
        StopCoroutine("AutoRotate");
        StartCoroutine("AutoRotate");
    }

    public IEnumerator AutoRotate()
    {

        while (true)
        {
            rt.Rotate(new Vector3(0, 0, -45));

            yield return new WaitForSeconds(0.07f);
        }

    }
}
