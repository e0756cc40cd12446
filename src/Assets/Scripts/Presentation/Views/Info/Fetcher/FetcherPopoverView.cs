using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using GameAnalyticsSDK;
using EvdaFen.DataServices;

    public class FetcherPopoverView : StructurePopoverView
    {
    }
