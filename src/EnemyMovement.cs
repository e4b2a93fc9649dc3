/*
 * Controls an enemy through a delegate-based state machine that runs every frame. The enemy scales
 * in on spawn, chases the player in timed hops, and flashes its eyes before a close slash or a
 * long laser. It can also sprint, and it dies on any damage. All enemies share the static counters
 * howManyLasering and howManyRunning, which allow at most one laser and two sprinters at a time.
 * The per-enemy flags imLasering and imRunning record which enemies hold a slot, so that ending
 * the action or dying gives the slot back. GAMEMANAGER calls Stop to freeze every enemy when the
 * game ends.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class EnemyMovement : MonoBehaviour, IShootable
{
    NavMeshAgent agent;

    delegate void EnemyUpdate();
    EnemyUpdate EnemyState;

    /// <summary>
    /// chrono and chrono2 grow by deltaTime after each state call. States use chrono for their own
    /// timing and chrono2 for the total time spent telegraphing.
    /// </summary>
    float chrono, chrono2, chronoBurst;
    Transform graphics;
    Transform graphicsPivotMiddle;
    public Transform eyes;
    public LayerMask attackCollision;

    static int howManyLasering;
    bool imLasering;

    static int howManyRunning;
    bool imRunning;

    /// <summary>
    /// The time between chase decisions. FollowingPlayer sets it to a new value between 0.65 and
    /// 0.75 s each time.
    /// </summary>
    float chaseUpdate = 0.5f;
    [Range(0f, 3f)]
    public float telegraphingTime = 0.5f;

    public ParticleSystem[] slashAttack;
    public ParticleSystem[] laserAttack;

    float waitTime;

    void Awake()
    {
        agent = GetComponentInParent<NavMeshAgent>();
        graphics = transform.Find("GRAPHICS");
        graphicsPivotMiddle = graphics.Find("PIVOTMIDDLE");
    }

    void Start()
    {
        Spawn();
    }

    void Update()
    {
        EnemyState();

        chrono += Time.deltaTime;
        chrono2 += Time.deltaTime;
    }

    /// <summary>
    /// Set as a state by Die, so the enemy is destroyed on the next Update after the explosion
    /// effect. The graphics tweens are killed first.
    /// </summary>
    void Dying()
    {
        graphics.DOKill();
        Destroy(gameObject);
    }

    void Chase()
    {
        Debug.Log("Chasing player");
        chrono = 0;
        EnemyState = Chasing;
        agent.speed = 3 + Random.Range(0f, 1f);
        agent.avoidancePriority = 50;
        graphics.localScale = Vector3.one;
        eyes.gameObject.SetActive(false);
    }

    void Chasing()
    {
        // With no player present, the enemy waits 0.5 s and then goes back to Chase to check
        // again.
        if (!GAMEMANAGER.access.player)
        {
            Wait(0.5f);
            return;
        }
        float sqrDist = (GAMEMANAGER.access.player.transform.localPosition - transform.localPosition).sqrMagnitude;
        if (chrono > chaseUpdate)
        {
            // Each decision tick: if the player is beyond 5 units and no laser is active, there is
            // a 20% chance to laser. Otherwise, if the player is beyond 4 units and fewer than two
            // enemies are sprinting, there is a 10% chance to sprint. Otherwise the enemy follows
            // with 2 hops.
            if (sqrDist > 25 && howManyLasering < 1 && Random.value > 0.8f)
            {
                imLasering = true;
                howManyLasering++;
                AnnounceLaser(1.5f);
            }
            else
            {
                if (sqrDist > 16 && howManyRunning < 2 && Random.value > 0.9f)
                {
                    StartRun();
                }
                else
                    FollowingPlayer(2);
            }
        }

        // Checked every frame, not only on decision ticks, so an enemy within 3 units (9 squared)
        // starts its attack warning at once.
        if (sqrDist < 9)
        {
            AnnounceAttack(0.5f);
        }
    }

    void StartRun()
    {
        EnemyState = Running;
        agent.speed = 15;
        howManyRunning++;
        imRunning = true;
        // A priority of 0 makes other agents give way to the sprinter. Chase and Stop set it back
        // to 50.
        agent.avoidancePriority = 0;
    }

    void Running()
    {
        float sqrDist = (GAMEMANAGER.access.player.transform.localPosition - transform.localPosition).sqrMagnitude;
        if (chrono > chaseUpdate)
        {
            FollowingPlayer(6);
        }
        if (sqrDist < 9)
        {
            imRunning = false;
            // The sprint slot is given back here, before the attack starts.
            howManyRunning--;
            AnnounceAttack(0.5f);
        }
    }

    void FollowingPlayer(int jumpLoops)
    {
        agent.SetDestination(GAMEMANAGER.access.player.transform.localPosition);
        if (agent.pathStatus == NavMeshPathStatus.PathComplete)
            agent.isStopped = false;
        chrono = 0;
        chaseUpdate = Random.Range(0.65f, 0.75f);
        // jumpLoops hops fill one decision interval. With chaseUpdate at 0.7, 2 loops give two
        // 0.35 s hops, and 6 loops give hops of about 0.117 s. Landing runs after each hop.
        graphics.DOLocalJump(Vector3.zero, 1f, 1, chaseUpdate / jumpLoops).SetLoops(jumpLoops).SetEase(Ease.Linear).OnStepComplete(Landing);
        graphicsPivotMiddle.DOPunchScale(Vector3.up * 0.25f, chaseUpdate / jumpLoops, 5, 1f).SetLoops(jumpLoops);
    }

    void Landing()
    {
        graphicsPivotMiddle.localScale = Vector3.one;
        Instantiate(GAMEMANAGER.access.fxLanding, transform.position, transform.rotation);
    }

    void Waiting()
    {
        if (chrono > waitTime)
        {
            Chase();
        }
    }

    void Spawn()
    {
        chrono = 0;
        EnemyState = Spawning;
        graphics.DOScale(Vector3.one, 0.5f).From(Vector3.zero).SetEase(Ease.OutBack);
    }

    void Spawning()
    {
        if (chrono > 0.5f)
        {
            Chase();
        }
    }

    void Wait(float amount)
    {
        Debug.Log("Stop");
        waitTime = amount;
        chrono = 0;
        EnemyState = Waiting;
    }

    /// <summary>
    /// Freezes the enemy in the empty Idling state with zero speed. The GAMEMANAGER calls it on
    /// game over and when time runs out.
    /// </summary>
    public void Stop()
    {
        chrono = chrono2 = chronoBurst = 0;
        agent.speed = 0;
        EnemyState = Idling;
        agent.avoidancePriority = 50;
    }

    public void Idling()
    {

    }

    void Die()
    {
        chrono = 0;
        // Gives back any shared laser or sprint slot, so other enemies can use it.
        if (imLasering)
            howManyLasering--;
        if (imRunning)
            howManyRunning--;
        imLasering = imRunning = false;
        EnemyState = Dying;
        ScreenShake.access.AddShake(1f);
        if(GAMEMANAGER.access.fxExplosion)
            Instantiate(GAMEMANAGER.access.fxExplosion, transform.position, transform.rotation);
    }

    void AnnounceAttack(float telegraphTime)
    {
        // This replaces the telegraphingTime value set in the Inspector.
        telegraphingTime = telegraphTime;
        chrono = chrono2 = 0;
        EnemyState = Telegraphing;
    }

    void AnnounceLaser(float telegraphTime)
    {
        agent.speed = 0;
        telegraphingTime = telegraphTime;
        chrono = chrono2 = 0;
        EnemyState = TelegraphingLaser;
    }

    void Telegraphing()
    {
        // The eyes toggle every 0.05 s and chrono resets each time, while chrono2 keeps counting
        // until the warning time has passed.
        if (chrono > 0.05f)
        {
            eyes.gameObject.SetActive(!eyes.gameObject.activeSelf);
            chrono = 0;
        }
        if (chrono2 > telegraphingTime)
        {
            StartAttack();
        }
    }

    void TelegraphingLaser()
    {
        if (chrono > 0.05f)
        {
            eyes.gameObject.SetActive(!eyes.gameObject.activeSelf);
            chrono = 0;
        }
        if (chrono2 > telegraphingTime)
        {
            StartLaser();
        }
    }

    void StartAttack()
    {
        chrono = 0;
        chrono2 = 0;
        EnemyState = Attacking;
        eyes.gameObject.SetActive(true);
        graphics.DOShakeScale(0.5f, 1.1f, 10, 1f, true);
        foreach (ParticleSystem ps in slashAttack)
        {
            ps.Play();
        }
    }

    void Attacking()
    {
        // The damage check runs every frame from 0.1 to 0.5 s. It uses a sphere of radius 1.5
        // centred 1.5 units ahead, and only the first collider found is checked for a
        // PlayerScript. The enemy goes back to chasing at 1.5 s.
        if(chrono>0.1f && chrono<0.5f)
        {
            Collider[] cols = Physics.OverlapSphere(transform.localPosition + transform.forward * 1.5f, 1.5f, attackCollision);
            if(cols.Length>0)
            {
                PlayerScript player = cols[0].transform.GetComponentInParent<PlayerScript>();
                if (player != null)
                    player.TakeDamage(1, transform);
            }
        }
        if (eyes.gameObject.activeSelf && chrono > 0.5f)
        {
            eyes.gameObject.SetActive(false);
        }
        if (chrono > 1.5f)
        {
            Chase();
        }
    }

    void StartLaser()
    {
        chrono = 0;
        chrono2 = 0;
        EnemyState = Lasering;
        foreach (ParticleSystem ps in laserAttack)
        {
            ps.Play();
        }
        eyes.gameObject.SetActive(true);
    }

    void Lasering()
    {
        // The box has half-extents (0.2, 1, 50) and is centred 50 units ahead. This makes a beam
        // 0.4 wide, 2 high and 100 long that starts at the enemy. It is checked every frame for
        // 1.5 s, after which the laser slot is given back.
        Collider[] cols = Physics.OverlapBox(transform.position + transform.forward * 50, new Vector3(0.2f, 1, 50), transform.rotation, attackCollision);
        if (cols.Length>0)
        {
            PlayerScript player = cols[0].transform.GetComponentInParent<PlayerScript>();
            if (player)
                player.TakeDamage(1, transform);
        }
        if (chrono > 1.5f)
        {
            imLasering = false;
            howManyLasering--;
            Chase();
        }
    }

    public void TakeDamage(float amount, Transform source)
    {
        Die();
    }
}
