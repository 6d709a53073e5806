/*
 * Abstract base with an initiated flag, plus init and error callbacks, for subclasses that
 * implement Initiate.
 */
using UnityEngine;

public abstract class SNSInterface : MonoBehaviour
{
    public bool initiated { get; protected set; }

    public delegate void ErrorDelegate(string error);
    protected ErrorDelegate errorCallback;

    public delegate void InitDelegate();
    protected InitDelegate initCallback;

    public abstract void Initiate(InitDelegate callback);
}
