/*
 * Debug-only MonoBehaviour that lets Inspector toggles drive the mock IAP service at runtime. Each
 * public field has a private shadow copy. Update compares each field with its shadow every frame
 * and calls UpdateMockService when either differs. UpdateMockService pushes Available to
 * IapService.Instance and PurchaseWillSuccess to IapMockService's static flag. In non-debug builds
 * the component removes itself in Awake.
 */
using UnityEngine;

namespace EvdaFen.Services.Iap
{
public class IapMockDebugger : MonoBehaviour {
    bool _availableChanged = true;
    bool _available = true;
    public bool Available = true;

    bool _purchaseWillSuccessChanged = true;
    bool _purchaseWillSuccess = true;
    public bool PurchaseWillSuccess = true;

    void Awake () {
        if(!Debug.isDebugBuild) {
            Destroy(this);
            return;
        }

        // Starting each shadow as the opposite of its field makes the first Update see both as
        // changed and push them.
        _available = !Available;
        _availableChanged = true;
        _purchaseWillSuccess= !PurchaseWillSuccess;
        _purchaseWillSuccessChanged = true;
    }

	// Update is called once per frame
    void Update () {
        _availableChanged = _available != Available;
        _purchaseWillSuccessChanged = _purchaseWillSuccess != PurchaseWillSuccess;
        if(_availableChanged || _purchaseWillSuccessChanged) {
            UpdateMockService();
        }
	}

    void UpdateMockService() { 
        var service = IapService.Instance as IapMockService;
        // If the current instance is not the mock, the shadows stay stale, so the change is
        // detected and retried every frame.
        if(service != null) {
            if(_availableChanged) {
                _available = Available;
                service.Available = Available;
            }
            if(_purchaseWillSuccessChanged) {
                _purchaseWillSuccess = PurchaseWillSuccess;
                // A static flag, so it affects every IapMockService instance.
                IapMockService.PurchaseWillSuccess = PurchaseWillSuccess;
            }
        }
    }
}
}
