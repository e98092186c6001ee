/*
 * The first T to run Awake becomes Instance, later copies destroy their GameObject, and OnDestroy
 * clears Instance only when the current holder goes; overrides of Awake must call base.Awake.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{

    private static T instance;
    public static T Instance => instance;

    protected virtual void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

}
