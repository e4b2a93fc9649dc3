/*
 * Turns this pivot toward shootDirection and fires while it is non-zero, limited by chrono, a
 * countdown that Shoot resets to 1/fireRate; fireRate 3 allows a shot every 0.33 seconds.
 */
using UnityEngine;

public class PlayerShoot : MonoBehaviour
{
	public float fireRate = 3f;
	Transform gunPivot, gun;
	public Vector3 shootDirection;
	public GameObject bulletPrefab;
	float chrono;

	void Awake()
	{
		gunPivot = transform;
		gun = gunPivot.GetChild(0);
	}
	// Update is called once per frame
	void Update()
	{
		// Squared length over 0.01 means length over 0.1; smaller directions are ignored.
		if(shootDirection.sqrMagnitude > 0.01f)
		{
			transform.rotation = Quaternion.LookRotation(shootDirection, Vector3.up);
			WantToShoot();
		}

		chrono -= Time.deltaTime;
	}

	void WantToShoot()
	{
		if(chrono <= 0f)
		{
			Shoot();
		}
	}

	void Shoot()
	{
		chrono = 1f/ fireRate;
		// Instantiate bullet
		if(bulletPrefab){
			Instantiate(bulletPrefab, gun.position, gunPivot.rotation);
		}
		// fx shoot
		if(GAMEMANAGER.access.fxShoot){
			Instantiate(GAMEMANAGER.access.fxShoot, transform.position, transform.rotation);
		}
	}
}
