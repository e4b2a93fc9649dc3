/*
 * Runs a wandering carrot on a NavMeshAgent as a state machine. The CarrotState delegate holds the
 * current behaviour and is invoked every frame while the game is Playing. The carrot waits, picks
 * random reachable points, flees when the player comes within 5 units, and hops its graphics in a
 * tween chain sized to its speed. When shot, it becomes a physics body for 5 s. If the player
 * touches it during that time, the score counters go up and the carrot respawns at a random point.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class CarrotScript : MonoBehaviour, IShootable
{
    NavMeshAgent agent;
    Rigidbody rb;

    Vector3 agentTarget;

    delegate void CarrotUpdate();
    CarrotUpdate CarrotState;

    /// <summary>
    /// chrono and chrono2 grow by deltaTime after each state call, and WaitFor and Shot reset them.
    /// Only chrono is compared against time limits.
    /// </summary>
    float chrono;
    float chrono2;
    float timer;
    /// <summary>
    /// Static, so it counts pickups across every carrot. StartGame resets it to 0.
    /// </summary>
    public static int pickedUp;
    bool picked;
    Transform graphics;

    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();
        graphics = transform.Find("GRAPHICS");
    }

    void Start()
    {
        Spawn();
    }

    void Spawn()
    {
        WaitFor(Random.Range(1f, 3f));
    }

    void Update()
    {
        if (GAMEMANAGER.access.state != GAMEMANAGER.GameState.Playing) return;
        CarrotState();

        chrono += Time.deltaTime;
        chrono2 += Time.deltaTime;
    }

    /// <summary>
    /// Picks a random point in the ±20 square at height 2 and snaps it to the nearest NavMesh point
    /// within 5 units. If the agent has no path afterwards, it waits 1 s and tries again.
    /// </summary>
    void SelectNewDestination()
    {
        Debug.Log("Selecting new destination");
        graphics.localPosition = Vector3.zero;
        agent.enabled = true;
        agent.speed = 20;
        agentTarget = new Vector3(Random.Range(-20f, 20f), 2, Random.Range(-20f, 20f));
        if (NavMesh.SamplePosition(agentTarget, out nmh, 5, NavMesh.AllAreas))
            agent.SetDestination(nmh.position);
        if (agent.hasPath)
        {
            CarrotState = GoingToDestination;
            SetJump();
        }
        else
        {
            WaitFor(1f);
        }
    }

    void SetJump()
    {
        graphics.DOKill();
        // The hop lasts 3 / speed seconds, so at a speed of 20 each hop takes 0.15 s. Landing
        // calls SetJump again, which keeps the hops going. The check on the speed avoids dividing
        // by zero when the agent is still.
        if (agent.velocity.magnitude > 0.01f)
            graphics.DOLocalJump(Vector3.zero, 0.25f, 1, 3f / agent.velocity.magnitude).OnComplete(Landing);
    }

    void Landing()
    {
        graphics.localPosition = Vector3.zero;
        Instantiate(GAMEMANAGER.access.fxLanding, transform.position, transform.rotation);
        SetJump();
    }

    void GoingToDestination()
    {
        if (agent.remainingDistance < 3)
        {
            WaitFor(Random.Range(1f, 3f));
        }
        // A squared distance of 25 means the player is within 5 units.
        if ((transform.position - GAMEMANAGER.access.player.transform.position).sqrMagnitude < 25)
        {
            AvoidPlayer();
        }
    }

    void AvoidPlayer()
    {
        agent.speed = 4;
        Vector3 dir = GAMEMANAGER.access.player.transform.position - transform.position;
        // Steps away by half the vector to the player. With the player 4 units east, the
        // destination is 2 units west at the slow speed of 4.
        agent.SetDestination(transform.position - dir * 0.5f);
        CarrotState = AvoidingPlayer;
        SetJump();
    }

    void AvoidingPlayer()
    {
        // The carrot only goes back to wandering once the player is farther than 6 units (36
        // squared). The gap from the 5-unit trigger keeps it from switching back and forth.
        if ((transform.position - GAMEMANAGER.access.player.transform.position).sqrMagnitude > 36)
            SelectNewDestination();
    }

    void WaitFor(float time)
    {
        chrono = chrono2 = 0;
        timer = time;
        CarrotState = Waiting;
    }

    void Waiting()
    {
        if ((transform.position - GAMEMANAGER.access.player.transform.position).sqrMagnitude < 25)
        {
            AvoidPlayer();
        }
        
        if (chrono > timer)
        {
            SelectNewDestination();
        }
    }

    void Shot()
    {
        chrono = chrono2 = 0;
        CarrotState = Stunned;
        graphics.DOKill();
        agent.enabled = false;
        rb.isKinematic = false;
        // With the agent off and the body non-kinematic, a velocity change of 20 away from the
        // bullet, applied at the bullet's position, knocks the carrot back and makes it tumble.
        rb.AddForceAtPosition((transform.position - bulletPos).normalized * 20, bulletPos, ForceMode.VelocityChange);
        if(GAMEMANAGER.access.fxCarrotStun)
            Instantiate(GAMEMANAGER.access.fxCarrotStun, transform.position, transform.rotation);
    }

    void Stunned()
    {
        if (chrono > 5)
        {
            EndStun();
        }
    }


    /// <summary>
    /// Resets the tilt from the tumble and gives control back to the agent. After a 0.1 s wait, it
    /// starts wandering again.
    /// </summary>
    void EndStun()
    {
        rb.isKinematic = true;
        transform.localEulerAngles = Vector3.zero;
        agent.enabled = true;
        WaitFor(0.1f);
    }

    NavMeshHit nmh;
    Vector3 bulletPos;
    public void TakeDamage(float amount, Transform source)
    {
        // The position is stored before Shot, because Shot reads bulletPos to aim the knockback.
        bulletPos = source.position;
        agent.speed = 0;
        Shot();
    }

    void OnTriggerStay(Collider col)
    {
        // Only a stunned carrot can be collected, and the delegate comparison checks which state
        // method is current.
        if (CarrotState != Stunned)
            return;
        if (col.transform.GetComponentInParent<PlayerScript>())
        {
            if (!picked)
            {
                PickedUp();
            }
        }
    }

    void PickedUp()
    {
        pickedUp++;
        ScoreScript.score++;
        if(GAMEMANAGER.access.fxCarrotPickup)
            Instantiate(GAMEMANAGER.access.fxCarrotPickup, transform.position, Quaternion.identity);
        Respawn();
    }

    void Respawn()
    {
        transform.position = new Vector3(Random.Range(-20f, 20f), 2, Random.Range(-20f, 20f));
        // EndStun sets a short wait, and SelectNewDestination then replaces it right away, so the
        // carrot heads off at once from its new position.
        EndStun();
        SelectNewDestination();
    }
}
