namespace EvdaFen.Services.Iap
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Base of the platform stores. Inited turns true once the store has said whether it is Available.
    /// </summary>
    public abstract class IapService : IIapService
    {
        private bool _Inited;
        private bool _Available;

        /// <summary>
        /// Set by Instantiate; null until it has run.
        /// </summary>
        public static IapService Instance { get; private set; }

        /// <summary>
        /// There is no store on this machine, so the store is the debug one, IapMockService; this is not a
        /// debug build, so its purchases fail: they answer unpaid. Only a test may set PurchaseWillSuccess.
        /// </summary>
        public static IapService Instantiate()
        {
            // Reset on every call, so a value a test set earlier does not carry into the new
            // instance.
            IapMockService.PurchaseWillSuccess = false;
            Instance = new IapMockService();
            EvdaFenDebugTrace.TaggedTrace("IapService", "No store on this machine: {0}, purchases answer unpaid", Instance.GetType().Name);
            return Instance;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<IapSucceededEventArgs> PurchaseSucceeded;

        public event EventHandler PurchaseFailed;

        public bool Inited
        {
            get { return _Inited; }
            protected set
            {
                _Inited = value;
                RaisePropertyChanged("Inited");
            }
        }

        public bool Available
        {
            get { return _Available; }
            set
            {
                _Available = value;
                RaisePropertyChanged("Available");
                // Any value set here, false included, is the store's answer, so it also marks the
                // store Inited. Available is raised first, so a listener woken by Inited already
                // reads the final Available.
                if (!Inited)
                {
                    Inited = true;
                }
            }
        }

        public abstract void Init(string apiKey);

        public abstract void RegisterProducts(string[] skus);

        public abstract void Purchase(string sku);

        public abstract void Consume(string[] orderIds, params string[] skus);

        protected void RaisePurchaseSucceeded(string[] orderIds, string[] skus)
        {
            for (int i = 0; i < skus.Length; i++)
            {
                // One event per sku, paired with orderIds by index; a sku past the end of orderIds
                // gets an empty OrderId. E.g. skus {a, b} with orderIds {x} give (a, x) and (b,
                // "").
                var args = new IapSucceededEventArgs { Sku = skus[i], OrderId = i < orderIds.Length ? orderIds[i] : string.Empty };
                if (PurchaseSucceeded != null)
                {
                    PurchaseSucceeded(this, args);
                }
            }
        }

        protected void RaisePurchaseFailed()
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed(this, EventArgs.Empty);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Names are literal strings and must change if a property is renamed.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
