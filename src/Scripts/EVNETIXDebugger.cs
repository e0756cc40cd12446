/*
 * A scene component that exposes an A/B test group setting and the current user data through a
 * static Instance. The user data service is resolved from Mvx on first access, so MvvmCross setup
 * must be done before UserDataObject is read.
 */
using UnityEngine;
using Cirrious.CrossCore;
using BrineTor.Models;
using BrineTor.Services;

public class EVNETIXDebugger : MonoBehaviour {
    private static EVNETIXDebugger _Instance;
    private UserDataService _UserDataService;

    public bool EnableABTest = false;
    public enum ABTestGroup {
        A,
        B
    }
    public ABTestGroup ABTest;

    private UserDataService UserDataService {
        get {
            if(_UserDataService == null){
                _UserDataService = Mvx.Resolve<UserDataService>();
            }
            return _UserDataService;
        }
    }

    public UserDataObject UserDataObject {
        get { return UserDataService.UserDataObject; }
    }

    public static EVNETIXDebugger Instance {
        get { return _Instance; }
    }

    void Awake () {
        // The last component to run Awake becomes Instance; before any Awake, Instance is null.
        _Instance = this;
    }

    void Start () {

    }

    void Update () {

    }
}
