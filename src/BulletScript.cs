/*
 * Moves a projectile forward each frame with a growing downward drop, and sweeps a linecast from
 * its previous position to the next one so that fast bullets cannot pass through thin colliders.
 * On a hit it either damages the first IShootable found in the struck object's parents and removes
 * itself, or it plays a landing effect and then spawns an enemy at the landing point. The static
 * hit and newPosition fields are scratch values shared by every bullet; each is written and read
 * within a single Update or Hit call.
 */
using UnityEngine;
using DG.Tweening;

public class BulletScript : MonoBehaviour
{
    public float speed;
    /// <summary>
    /// Downward step per frame. It starts at 0 and rises by 1 per second, so after about 0.5 s each
    /// frame lowers the bullet by about 0.5 units.
    /// </summary>
    float gravity;
    Vector3 lastPosition;
    public LayerMask collidingWith;
    static RaycastHit hit;
    static Vector3 newPosition;

    void Start()
    {
        lastPosition = transform.localPosition;
    }

    bool alive = true;
    void Update()
    {
        if (alive)
        {
            newPosition = transform.localPosition + transform.forward * speed * Time.deltaTime;
            newPosition.y += -gravity;
            gravity += 1 * Time.deltaTime;
            if (Physics.Linecast(lastPosition, newPosition, out hit, collidingWith))
            {
                Hit();
            }
            else
            {
                transform.localPosition = newPosition;
            }
            // After a hit, the transform has already been snapped to hit.point, so lastPosition
            // ends there.
            lastPosition = transform.localPosition;
        }
    }

    void Hit()
    {
        // Clearing alive stops Update, so the bullet stays where it hit while Destroy or the spawn
        // coroutine finishes.
        alive = false;
        transform.localPosition = hit.point;

        // hit still holds the result of the Linecast made earlier in the same Update call.
        IShootable shootable = hit.transform.GetComponentInParent<IShootable>();

        if (shootable != null)
        {
            shootable.TakeDamage(1, transform);
            Explode();
        }
        else
        {
            TouchGround();
        }
    }

    void TouchGround()
    {
        Instantiate(GAMEMANAGER.access.fxLanding, transform.position, transform.rotation);
        StartCoroutine(SpawnEnemy());
    }

    /// <summary>
    /// Grows to three times its size with a 720° spin, shrinks to nothing, and then replaces itself
    /// with an enemy. The whole sequence takes about 1 s (0.4 + 0.4 + 0.2).
    /// </summary>
    System.Collections.IEnumerator SpawnEnemy()
    {
        yield return new WaitForSeconds(0.4f);
        transform.DOScale(Vector3.one * 3, 0.4f).SetEase(Ease.OutElastic);
        transform.DOLocalRotate(Vector3.up * 720, 0.6f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(0.4f);
        transform.DOScale(Vector3.zero, 0.15f);
        yield return new WaitForSeconds(0.2f);
        Instantiate(GAMEMANAGER.access.enemyPrefab, transform.localPosition, transform.localRotation);
        Destroy(gameObject);
    }

    void Explode()
    {
        Destroy(gameObject);
    }
}
