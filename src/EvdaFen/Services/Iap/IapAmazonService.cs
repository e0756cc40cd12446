/*
 * Defines event-argument types for purchase outcomes and an Amazon flavour of IapService. Init and
 * RegisterProducts do no more than log, if that. Purchase logs and checks Available. When
 * Available is true, Consume reports the given order ids and skus as a success through
 * RaisePurchaseSucceeded.
 */
namespace EvdaFen.Services.Iap
{
    using UnityEngine;
    using System;
    
    /// <summary>
    /// Carries one order's id and its sku.
    /// </summary>
    public class IapSucceededEventArgs : EventArgs
    {
        public string OrderId;
        public string Sku;
    }
    
    public class IapPendingConsumedEventArgs : EventArgs
    {
        /// <summary>
        /// Lists the skus of pending purchases that were consumed.
        /// </summary>
        public string[] skus;
    }
	
    public class IapAmazonService : IapService
    {
        public override void Init(string apiKey)
        {
        }
		
        public override void RegisterProducts(string[] skus)
        {
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Register products");
        }
		
        public override void Purchase(string sku)
        {
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start purchase");
			// When IAP is unavailable, an error is logged and no event is raised.
			if(!this.Available) {
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase aborted: IAP is NOT available.");
				return;
			}
        }
		
        public override void Consume(string[] orderIds, params string[] skus)
        {
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start consume");
            if(!this.Available) {
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Consume aborted: IAP is NOT available.");
				return;
			}

            // The arrays are passed through as given, so the order ids and skus must line up.
            this.RaisePurchaseSucceeded(orderIds, skus);
        }
    }
}
