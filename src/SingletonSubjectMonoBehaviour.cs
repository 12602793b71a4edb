using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// T is the concrete manager type exposed as Instance; T2 is the event enum whose values index the
/// observer lists.
/// </summary>
public class SingletonSubjectMonoBehaviour<T, T2> : MonoBehaviour where T : class,new()    // 임의로 T는 class 제한으로 함(공통적으로 상속받을 예정이니)
{
    public delegate void onEvent(object result);

    public class Observer
    {
        public WeakReference _observer = null;
        public onEvent _callback = null;

        public Observer(ObserverComponent __observer, onEvent __callback)
        {
            // Weak references let destroyed components drop out without explicit removal.
            _observer = new WeakReference(__observer);
            _callback = __callback;
        }

        public ObserverComponent observer { get { return _observer.Target as ObserverComponent; } }
    }

    public class ReservedDeregObserver
    {
        public WeakReference _observer = null;
        public int eventID;

        public ReservedDeregObserver(ObserverComponent __observer, int _eventID)
        {
            _observer = new WeakReference(__observer);
            eventID = _eventID;
        }

        public ObserverComponent observer { get { return _observer.Target as ObserverComponent; } }
    }

    protected static WeakReference instance;    // weakreference 사용하지 않으면 GC 걸리지 않아 OnDestroy 호출되지 않아서 필요함
    protected static readonly object syncRoot = new UnityEngine.Object();  // for thread safe
    /// <summary>
    /// A second non-null instance is rejected with an error while the first is alive; null always
    /// clears it.
    /// </summary>
    public static T Instance { get { lock (syncRoot) { return instance != null ? instance.Target as T : null; } } set { lock (syncRoot) { if (instance != null && instance.Target != null && value != null) { Debug.LogError("Must created only one " + instance.Target.GetType().ToString() + " object"); return; } instance = new WeakReference(value); } } }

    // for extended class instance func
    protected List<Observer>[] arListObserver; // 인덱스의 의미는 eventid이다

    public bool needUpdate = true;

    protected List<ReservedDeregObserver> reservedObserversToDereg; // responding 중 deregister 호출 시 예약하는 리스트
    private int responsingToObserver = 0;   // observing 되고 있는지

    protected virtual void Awake()      
    { 
        // Registers this manager as the singleton before anything else in Awake.
        SingletonSubjectMonoBehaviour<T, T2>.Instance = this as T;

        // eventID 의 type을 이용해서 arListObserver 의 크기를 정하겠다는 로직
        int cnt = Enum.GetValues(typeof(T2)).Length;
        if (cnt > 0)
        {
            arListObserver = new List<Observer>[cnt];
            reservedObserversToDereg = new List<ReservedDeregObserver>();

            for (int i = 0; i < cnt; ++i)
            {
                arListObserver[i] = new List<Observer>();
            }
        }
    }

    protected virtual System.Collections.IEnumerator Start() 
    {
        // Turns off Update for managers with needUpdate false after the first frame starts.
        enabled = needUpdate;

        yield return null;
    }

    protected virtual void OnDestroy() 
    {
        if (arListObserver != null)
        {
            for (int i = 0; i < arListObserver.Length; ++i)
            {
                if (arListObserver[i] != null)
                {
                    arListObserver[i].Clear();
                    arListObserver[i] = null;
                }
            }

            arListObserver = null;
        }

        if (reservedObserversToDereg != null)
        {
            reservedObserversToDereg.Clear();
            reservedObserversToDereg = null;
        }

        // Clears the singleton so a later manager can register.
        lock (syncRoot) { if (instance != null && ReferenceEquals(instance.Target, this)) { instance = null; } }
    }

    protected virtual void OnEnable() { RegistToObserverOfOtherMng(); }

    protected virtual void OnDisable() { DeregistFromObserverOfOtherMng(); }

    protected List<Observer> GetObserverList(int eventID)
    {
        if (arListObserver == null || eventID < 0) { return null; }

        if (eventID >= arListObserver.Length) { Debug.LogError("Overflow eventID for array of observer list: " + eventID + ", mng: " + GetType().ToString()); return null; }

        return arListObserver[eventID];
    }

    public void RegistObserver(ObserverComponent observer, onEvent callback, object eventID)
    {
        if (observer == null) { Debug.LogError("Invalid observer instance"); return; }

        List<Observer> lstObserver = GetObserverList((int)eventID);
        if (lstObserver != null)
        {
            bool added = false;
            foreach (Observer o in lstObserver)
            {
                // Compares the live target; entries whose component was collected read as null.
                if (ReferenceEquals(o.observer, observer)) { added = true; break; }
            }
            if (added) { Debug.LogError("Already added observer: " + observer + ", mng: " + GetType().ToString() + ", eventID: " + eventID); return; }

            lstObserver.Add(new Observer(observer, callback));
        }
    }

    public void DeregistObserver(ObserverComponent observer, object eventID)
    {
        if (observer == null) { Debug.LogError("Invalid observer instance"); return; }

        // While events are being dispatched, removal is deferred so the list is not changed during
        // iteration.
        if (responsingToObserver != 0)
        {
            ReserveToDeregistObserver(observer, eventID);
            return;
        }

        List<Observer> lstObserver = GetObserverList((int)eventID);
        if (lstObserver != null)
        {
            bool isFound = false;
            for (int i = 0; i < lstObserver.Count; ++i)
            {
                Observer o = lstObserver[i];
                if (ReferenceEquals(o.observer, observer))
                {
                    lstObserver.RemoveAt(i);
                    isFound = true;
                    break;
                }
            }

            if (!isFound) { Debug.LogError("Failed to remove observer: " + observer + ", eventID: " + eventID + ", lstObserver.cnt: " + lstObserver.Count); return; }
        }
    }

    protected void ResponseToObserver(object eventID, object result = null)
    {
        // The counter handles nested dispatch; only the outermost call clears deferred removals.
        ++responsingToObserver;

        try
        {
            List<Observer> lstObserver = GetObserverList((int)eventID);
            if (lstObserver != null)
            {
                for (int i = 0; i < lstObserver.Count; ++i)
                {
                    // Skips collected observers but keeps their entries in the list.
                    if (lstObserver[i].observer != null && lstObserver[i]._callback != null)
                    {
                        lstObserver[i]._callback(result);
                    }
                }
            }
        }
        finally
        {
            --responsingToObserver;

            if (responsingToObserver == 0)
            {
                CheckDeregistObserver();
            }
        }
    }

    private void ReserveToDeregistObserver(ObserverComponent observer, object eventID)
    {
        reservedObserversToDereg.Add(new ReservedDeregObserver(observer, (int)eventID));
    }

    private void CheckDeregistObserver()
    {
        if (reservedObserversToDereg != null && reservedObserversToDereg.Count != 0)
        {
            // Runs with the counter at 0, so these removals take effect immediately.
            for (int i = 0; i < reservedObserversToDereg.Count; ++i)
            {
                if (reservedObserversToDereg[i].observer != null)
                {
                    DeregistObserver(reservedObserversToDereg[i].observer, reservedObserversToDereg[i].eventID);
                }
            }

            reservedObserversToDereg.Clear();
        }
    }

    public void ForceResponseToObserver(Observer observer, int eventID)
    {
    }

    protected virtual void RegistToObserverOfOtherMng() {}

    protected virtual void DeregistFromObserverOfOtherMng() {}
}
