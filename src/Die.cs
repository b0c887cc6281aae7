using UnityEngine;
using System;

/// <summary>
/// The component on each coin. Frozen is its body held kinematic, so kicks leave it alone.
/// </summary>
public class Die : MonoBehaviour
{
    public bool isFrozen
    {
        get { return rigidbody.isKinematic; }
    }

    /// <summary>
    /// The face that points up, one-based: 1 heads, 2 tails; -1 while the coin stands on its edge.
    /// </summary>
    public int getVal
    {
        get
        {
            float up = transform.up.y;
            return up > 0.9f ? 1 : (up < -0.9f ? 2 : -1);
        }
    }

    public void kickDie()
    {
        kickDie(new Vector3(0, 10 + 10 * UnityEngine.Random.value, 0));
    }

    public void kickDie(Vector3 force)
    {
        rigidbody.AddForce(force);
        rigidbody.AddTorque(30 * new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f));
        demo.newRoll = true;
    }

    /// <summary>
    /// Landing: a vibration at most every 0.3 s and a sound at most every 0.1 s, each when it is on.
    /// </summary>
    void OnCollisionEnter()
    {
        if (demo.useVibration && (Time.time - demo.vibro_time >= 0.3f))
        {
            demo.vibro_time = Time.time;
            demo.vibrate();
        }
        if (demo.useSound && (Time.time - demo.sound_time >= 0.1f))
        {
            demo.sound_time = Time.time;
            audio.Play();
        }
    }
}
