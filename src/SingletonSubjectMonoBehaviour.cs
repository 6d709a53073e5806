/*
 * Singleton base that is also an event hub. Awake creates one observer list per value of the enum
 * T2. Other components register a callback per event, each held with a weak reference to its
 * ObserverComponent. ResponseToObserver calls the callbacks of live observers on one event's list.
 * Deregistrations requested while a notification runs are queued and applied once the outermost
 * notification returns. Subclasses connect to other managers by overriding the registration hooks
 * run on enable and disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingletonSubjectMonoBehaviour<T, T2> : MonoBehaviour where T : class, new()
{
	public class Observer
	{
		/// <summary>
		/// Weak, so a list entry does not keep its observer alive; observer returns null once the
		/// target is collected.
		/// </summary>
		public System.WeakReference _observer = null;
		public onEvent _callback = null;

		public Observer(ObserverComponent __observer, onEvent __callback)
		{
			_observer = new System.WeakReference(__observer);
			_callback = __callback;
		}

		public ObserverComponent observer { get { return _observer.Target as ObserverComponent; } }
	}

	public delegate void onEvent(object result);

	protected static System.WeakReference instance = null;
	protected static readonly object syncRoot = new Object();

	public static T Instance
	{
		get
		{
			lock (syncRoot)
			{
				return ((instance != null) ? (instance.Target as T) : null);
			}
		}
		set
		{
			lock (syncRoot)
			{
				// Same rule as the plain singleton: a live instance blocks a new non-null one,
				// with an error logged.
				if( (instance != null) && !object.ReferenceEquals(instance.Target, null) && !object.ReferenceEquals(value, null) )
				{
					Debug.LogError("Must created only one " + instance.Target.GetType().ToString() + " object");
					return;
				}

				instance = new System.WeakReference(value);
			}
		}
	}

	public bool needUpdate = true;

	protected List<Observer>[] arListObserver;

	protected virtual void Awake()
	{
		Instance = this as T;

		// e.g. PurchaseMng.Event has four values, giving lists 0 to 3; the deferred-removal queue
		// exists only when T2 has values.
		int enumCnt = System.Enum.GetValues(typeof(T2)).Length;
		if (enumCnt > 0)
		{
			arListObserver = new List<Observer>[enumCnt];
			reservedObserversToDereg = new List<ReservedDeregObserver>();

			for (int i = 0; i < enumCnt; i++)
				arListObserver[i] = new List<Observer>();
		}
	}

	protected virtual System.Collections.IEnumerator Start()
	{
		this.enabled = needUpdate;
		yield return null;
	}

	protected virtual void OnDestroy()
	{
		if (arListObserver != null)
		{
			for (int i = 0; i < arListObserver.Length; i++)
			{
				if (arListObserver [i] != null) {
					arListObserver [i].Clear ();
					arListObserver [i] = null;
				}
			}
			arListObserver = null;
		}

		if (reservedObserversToDereg != null)
		{
			reservedObserversToDereg.Clear();
			reservedObserversToDereg = null;
		}

		// Unlike SingletonMonoBehaviour, any destroyed copy clears the static instance.
		instance = null;
	}

	protected List<Observer> GetObserverList(int eventID)
	{
		// Returns null without logging before Awake or for a negative id; ids past the enum count
		// are logged.
		if ((arListObserver == null) || (eventID < 0))
			return null;

		if (eventID >= arListObserver.Length)
		{
			Debug.LogError("Overflow eventID for array of observer list: " + eventID + ", mng: " + this.GetType().ToString());
			return null;
		}

		return arListObserver[eventID];
	}

	public void RegistObserver(ObserverComponent observer, onEvent callback, object eventID)
	{
		if (observer == null)
		{
			Debug.LogError("Invalid observer instance");
			return;
		}

		// eventID is unboxed to int, so it must be a boxed int or an int-based enum value; other
		// types throw InvalidCastException.
		List<Observer> lstObserver = GetObserverList((int)eventID);
		if (lstObserver != null)
		{
			bool alreadyExist = false;
			// An observer may sit on several events' lists but only once per event; a repeat is
			// logged and dropped.
			foreach (Observer _observer in lstObserver)
			{
				if (object.ReferenceEquals(_observer.observer, observer))
				{
					alreadyExist = true;
					break;
				}
			}

			if (alreadyExist)
			{
				Debug.LogError("Already added observer: " + observer + ", mng: " + this.GetType().ToString() + ", eventID: " + eventID);
				return;
			}

			lstObserver.Add(new Observer(observer, callback));
		}
	}

	public void DeregistObserver(ObserverComponent observer, object eventID)
	{
		if (observer == null)
		{
			Debug.LogError("Invalid observer instance");
			return;
		}

		// Removing while ResponseToObserver loops would shift indices and skip the next entry, so
		// the request is queued.
		if (responsingToObserver != 0)
		{
			ReserveToDeregistObserver(observer, eventID);
			return;
		}

		List<Observer> lstObserver = GetObserverList((int)eventID);
		if (lstObserver != null)
		{
			bool removed = false;
			// Only the first matching entry is removed.
			for (int i = 0; i < lstObserver.Count; i++)
			{
				Observer _observer = lstObserver[i];
				if (object.ReferenceEquals(_observer.observer, observer)) {
					lstObserver.RemoveAt(i);
					removed = true;
					break;
				}
			}
			
			if ( !removed )
			{
				Debug.LogError("Failed to remove observer: " + observer + ", eventID: " + eventID + ", lstObserver.cnt: " + lstObserver.Count);
				return;
			}
		}
	}

	/// <summary>
	/// Nesting depth of ResponseToObserver: a callback that fires another event raises it to 2, and
	/// queued removals run only back at 0.
	/// </summary>
	private int responsingToObserver = 0;

	protected void ResponseToObserver(object eventID, object result)
	{
		responsingToObserver += 1;

		List<Observer> lstObserver = GetObserverList((int)eventID);
		if (lstObserver != null)
		{
			// Count is reread each pass, so an observer added by a callback is called in the same
			// notification. Entries whose observer was collected are skipped but stay in the list.
			for (int i = 0; i < lstObserver.Count; i ++)
			{
				if (lstObserver[i].observer != null)
					if (lstObserver[i]._callback != null)
					{
						lstObserver[i]._callback(result);
					}
			}
		}

		responsingToObserver -= 1;

		if (responsingToObserver == 0)
			CheckDeregistObserver();
	}

	// NOTE: If some observer hopes called in the middle of ResponseToObserver.
	public class ReservedDeregObserver
	{
		/// <summary>
		/// Weak like Observer, so an observer destroyed before the queue drains is dropped.
		/// </summary>
		public System.WeakReference _observer;
		public int eventID;

		public ReservedDeregObserver (ObserverComponent __observer, int _eventID)
		{
			_observer = new System.WeakReference(__observer);
			eventID = _eventID;
		}

		public ObserverComponent observer { get { return _observer.Target as ObserverComponent; } }
	}

	protected List<ReservedDeregObserver> reservedObserversToDereg;

	private void ReserveToDeregistObserver(ObserverComponent observer, object eventID)
	{
		reservedObserversToDereg.Add(new ReservedDeregObserver(observer, (int)eventID));
	}

	private void CheckDeregistObserver()
	{
		if ((reservedObserversToDereg != null) && (reservedObserversToDereg.Count > 0))
		{
			for (int i = 0; i < reservedObserversToDereg.Count; i++)
			{
				// The depth counter is 0 here, so each DeregistObserver call removes directly
				// instead of queueing again.
				if (reservedObserversToDereg[i].observer != null)
					DeregistObserver(reservedObserversToDereg[i].observer, reservedObserversToDereg[i].eventID);
			}

			reservedObserversToDereg.Clear();
		}
	}

	public void ForceResponseToObserver(Observer observer, int eventID)
	{
	}

	protected virtual void OnEnable()
	{
		// The hooks below run on every enable and disable, so a subclass can register with other
		// managers only while enabled.
		RegistToObserverOfOtherMng();
	}

	protected virtual void OnDisable()
	{
		DeregistFromObserverOfOtherMng();
	}

	protected virtual void RegistToObserverOfOtherMng()
	{
	}

	protected virtual void DeregistFromObserverOfOtherMng()
	{
	}

}
