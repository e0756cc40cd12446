/*
 * Describes a store whose state changes raise PropertyChanged and whose purchases end in
 * PurchaseSucceeded or PurchaseFailed.
 */
namespace EvdaFen.Services.Iap
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The platform's in-app purchase store.
    /// </summary>
    public interface IIapService : INotifyPropertyChanged
    {
        event EventHandler<IapSucceededEventArgs> PurchaseSucceeded;

        event EventHandler PurchaseFailed;

        bool Inited { get; }

        bool Available { get; }

        void Init(string apiKey);

        void Purchase(string sku);
    }
}
