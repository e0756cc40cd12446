/*
 * Item element view model that adds one bound property holding an adventure reward chance; setting
 * it raises a change notification so the view refreshes.
 */
using Cirrious.MvvmCross;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.ViewModels;

public class AdventureChanceElementViewModel : BaseItemElementViewModel
    {
        private AdventureRewardChanceObject _AdventureRewardChanceObject;
        
        public AdventureChanceElementViewModel()
            : base()
        {
        }

        public AdventureRewardChanceObject AdventureRewardChanceObject
        {
            set
            {
                _AdventureRewardChanceObject = value;
                RaisePropertyChanged(() => AdventureRewardChanceObject);

            }
            get { return _AdventureRewardChanceObject; }
        }
    }
