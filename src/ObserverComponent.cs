using UnityEngine;

/// <summary>
/// Base of the components that listen to a manager's events. It registers in Start, after every
/// Awake has made the managers, and again on each later OnEnable; it deregisters on OnDisable.
/// </summary>
public abstract class ObserverComponent : MonoBehaviour
{
	private bool started = false;

	protected virtual void Start()
	{
		started = true;
		RegistToObserver();
	}

	protected virtual void OnEnable()
	{
		if (started)
		{
			RegistToObserver();
		}
	}

	protected virtual void OnDisable()
	{
		if (started)
		{
			DeregistFromObserver();
		}
	}

	protected abstract void RegistToObserver();

	protected abstract void DeregistFromObserver();
}
