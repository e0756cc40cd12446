/*
 * Mock IapService for debugging. Init marks the service Available whatever key it gets.
 * RegisterProducts only checks Inited. When Available, Purchase either goes through Consume, which
 * raises PurchaseSucceeded, or raises PurchaseFailed. The outcome depends on the static
 * PurchaseWillSuccess flag, which IapMockDebugger sets.
 */
namespace EvdaFen.Services.Iap
{
    using UnityEngine;
    using System.Runtime.InteropServices;
    
	/// <summary>
    /// Iap(In app purchase) service only for debug
    /// It will purchase successfully unless PurchaseWillSuccess is false
    /// </summary>
    public class IapMockService : IapService
    {
        /// <summary>
        /// Shared by all instances and read on each Purchase call, so a change takes effect on the
        /// next purchase.
        /// </summary>
        public static bool PurchaseWillSuccess = true;
		
        public override void Init(string apiKey)
        {
            this.Available = true;
        }
		
        public override void RegisterProducts(string[] skus)
        {
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Register products");
			if(!this.Inited) {
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Register aborted: IAP is NOT inited.");
				return;
			}
        }
		
        public override void Purchase(string sku)
        {
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start purchase");
			if(!this.Available) {
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase aborted: IAP is NOT available.");
				return;
			}
			
			if(PurchaseWillSuccess) {
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Purchase Succeeded: " + sku);
                // Pairs one empty order id with the single sku, e.g. Purchase("coins") calls
                // Consume([""], "coins").
                var orderIds = new string[] { string.Empty };
                // Consume checks Available again before raising the success event.
                this.Consume(orderIds, sku);
            } else {
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase failed: Simulated Failure");
                this.RaisePurchaseFailed();
            }
        }
		
        public override void Consume(string[] orderIds, params string[] skus)
        {
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start consume");
            if(!this.Available) {
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Consume aborted: IAP is NOT available.");
				return;
			}

            this.RaisePurchaseSucceeded(orderIds, skus);
        }
    }
}
