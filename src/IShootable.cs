using UnityEngine;

/// <summary>
/// Anything a bullet can hit: the bullet calls TakeDamage with itself as the source.
/// </summary>
public interface IShootable
{
    void TakeDamage(float amount, Transform source);
}
