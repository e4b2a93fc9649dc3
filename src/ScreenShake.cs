/*
 * Jitters this transform's local position by a decaying random offset, fed through the static
 * access instance.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
	public static ScreenShake access;
	static float shake;

	void Awake()
	{
		access = this;
	}

	public void AddShake(float amount)
	{
		if(amount > shake)
			shake += amount;
	}
	// Update is called once per frame
	void Update()
	{
		if (shake > 0f)
		{
			transform.localPosition = Random.insideUnitSphere * shake;
			// Shake 1 loses 0.025 plus the frame time per frame.
			shake -= shake / 40f + Time.deltaTime;
		}
		else
		{
			transform.localPosition = Vector3.zero;
			shake = 0f;
		}
	}
}
