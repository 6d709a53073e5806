/*
 * Generic singleton base for components. The static Instance holds the one live T through a
 * WeakReference under a lock, and Awake registers each new component.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : class, new()
{
	protected static System.WeakReference instance = null;
	protected static readonly object syncRoot = new Object();

	public static T Instance
	{
		get
		{
			lock (syncRoot)
			{
				return instance != null ? instance.Target as T : null;
			}
		}
		set
		{
			lock (syncRoot)
			{
				// A second live instance is refused and logged, keeping the first; assigning null
				// always clears.
				if (instance != null && instance.Target != null && value != null)
				{
					Debug.LogError("Must created only one " + instance.Target.GetType().ToString() + " object");
					return;
				}

				instance = new System.WeakReference(value);
			}
		}
	}

	public bool keepOrigObject = false;
	public bool needUpdate = true;

	protected virtual void Awake()
	{
		// With keepOrigObject set, a later copy destroys its own GameObject so the existing
		// instance survives.
		if (keepOrigObject && Instance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		Instance = this as T;
	}

	protected virtual System.Collections.IEnumerator Start()
	{
		// Components with needUpdate false disable themselves after Awake.
		this.enabled = needUpdate;
		yield return null;
	}

	protected virtual void OnDestroy()
	{
		if(!keepOrigObject || object.ReferenceEquals(instance.Target, this))
			instance = null;
	}

}
