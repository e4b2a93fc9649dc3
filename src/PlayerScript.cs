/*
 * Handles the player being shot while alive: the rigidbody is flung away from the shooter, a death
 * effect spawns, then Die ends the game and dims the meshes.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour, IShootable
{
	public bool alive;
	Rigidbody rb;
    void Awake()
    {
		rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
	public void TakeDamage(float amount, Transform assassin)
	{
		if(!alive)return ;
		Debug.Log(amount.ToString() + assassin.name);
		
		rb.isKinematic = false;
		// Direction is away from the assassin, tilted up one unit, normalized so launch speed is
		// 15 at any distance.
		rb.AddForce((transform.position - assassin.position + Vector3.up).normalized * 15f, ForceMode.VelocityChange);
		rb.AddTorque(Random.insideUnitSphere * 3f, ForceMode.VelocityChange);
		
		GetComponentInChildren<CapsuleCollider>().isTrigger = false;
		
		if(GAMEMANAGER.access.fxPlayerDeath){
			Instantiate(GAMEMANAGER.access.fxPlayerDeath, transform.position, transform.rotation);
		}
		Die();
	}
	void Die()
	{
		if(!alive)return;
		// Clearing alive first makes repeat hits return early.
		alive = false;

		GAMEMANAGER.access.GameOver ();
		
		GetComponentInChildren<PlayerMove>().Die();
		foreach(MeshRenderer m in GetComponentsInChildren<MeshRenderer>()){
			m.material.SetColor("_EmissionColor", new Color(.18f,.13f,.0f));
		}
	}

}
