/*
 * Splits the special wines that have materials into pages of four for a recipe list. DoLoadList,
 * run from Init, builds TotalAssets and shows page 0. DoNextPage and DoPreviousPage swap
 * RecipeList for another slice and set the two button flags. CurrentPage is static, so all
 * instances share it. After each step it is one more than the index of the page on screen.
 */
using BrineTor.Models;
using BrineTor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;

public class RecipeBookPanelViewModel : BaseViewModel
{
    /// <summary>
    /// Index of the next page to show; a value of 1 means the first page is on screen.
    /// </summary>
    public static int CurrentPage;      
    public static readonly int ItemPerPage = 4;
    /// <summary>
    /// Every qualifying recipe, in service order; the pages are slices of this list.
    /// </summary>
    List<RecipeBookElementViewModel> TotalAssets;

    private bool _IsPreviousButtonEnable;
    public bool IsPreviousButtonEnable
    {
        get { return _IsPreviousButtonEnable; }
        set { 
            _IsPreviousButtonEnable = value;
            RaisePropertyChanged(() => IsPreviousButtonEnable);
        }
    }

    private bool _IsNextButtonEnable;
    public bool IsNextButtonEnable
    {
        get { return _IsNextButtonEnable; }
        set { 
            _IsNextButtonEnable = value;
            RaisePropertyChanged(() => IsNextButtonEnable);
        }
    }

    private ObservableCollection<RecipeBookElementViewModel> _RecipeList = new ObservableCollection<RecipeBookElementViewModel>();
    public ObservableCollection<RecipeBookElementViewModel> RecipeList
    {
        get { return _RecipeList; }
        set { 
            _RecipeList = value;
            RaisePropertyChanged(() => RecipeList);
        }
    }

    private ICommand _LoadListCommand;
    public ICommand LoadListCommand
    {
        get 
        {
            return _LoadListCommand ?? (_LoadListCommand = new MvxCommand(DoLoadList));
        }
    }

    void DoLoadList()
    {
        // Resets the shared page counter, so reloading always starts from the first page.
        CurrentPage = 0;
        List<SpecialWineObject> specialWineObject = UserDataService.GetSpecialWineObjectList();
        TotalAssets = new List<RecipeBookElementViewModel>();
        ObservableCollection<RecipeBookElementViewModel> assets;
        foreach(SpecialWineObject spObject in specialWineObject){
            // Wines without HaveMaterial are left out of the book.
            if (spObject.HaveMaterial){
                TotalAssets.Add(new RecipeBookElementViewModel(){ SpecialWineObject = spObject });    
            }
        }
        assets = new ObservableCollection<RecipeBookElementViewModel>();
        // Fills page 0 and skips indexes past the end, so with 3 recipes only indexes 0 to 2 are
        // added.
        for (var i = CurrentPage * ItemPerPage; i < (CurrentPage+1) * ItemPerPage; i++)
        {
            if (i < TotalAssets.Count){
                assets.Add(TotalAssets[i]);    
            }
        }
        RecipeList = assets;
        // Now 1, meaning page 0 is shown and page 1 comes next.
        CurrentPage++;
        IsPreviousButtonEnable = false;
        IsNextButtonEnable = true;
        // With four recipes or fewer there is no second page, so Next stays off.
        if (TotalAssets.Count <= ItemPerPage){
            IsNextButtonEnable = false;    
        }
    }

    public ICommand NextClickedCommand
    {
        get
        {
            return new MvxCommand(DoNextPage);      
        }
    }

    public ICommand PreviousClickedCommand
    {
        get
        {
            return new MvxCommand(DoPreviousPage);
        }
    }

    void DoNextPage()
    {
        // Empties the collection still bound to the view before a new one replaces it.
        RecipeList.Clear ();
        ObservableCollection<RecipeBookElementViewModel> assets = new ObservableCollection<RecipeBookElementViewModel>();
        for (var i = CurrentPage * ItemPerPage; i < (CurrentPage+1) * ItemPerPage; i++)
        {
            if (TotalAssets.Count > i){
                assets.Add(TotalAssets[i]);    
            }
        }
        RecipeList = assets;
        // With 10 recipes, CurrentPage 1 shows indexes 4 to 7 and 8 < 10 keeps Next on.
        // CurrentPage 2 then shows 8 and 9, and 12 >= 10 turns Next off.
        if ((CurrentPage+1) * ItemPerPage >= TotalAssets.Count) 
        {
            IsNextButtonEnable = false;    
        }
        IsPreviousButtonEnable = true;
        CurrentPage++;      
    }

    void DoPreviousPage()
    {
        RecipeList.Clear ();
        ObservableCollection<RecipeBookElementViewModel> assets = new ObservableCollection<RecipeBookElementViewModel>();
        // Steps back two from the next-page index, so CurrentPage 3 starts at index 4. The loop
        // spans eight indexes and the check keeps only the first four, 4 to 7.
        for (var i = (CurrentPage - 2) * ItemPerPage; i < CurrentPage * ItemPerPage; i++)
        {   
            if (i-((CurrentPage - 2) * ItemPerPage) < ItemPerPage){
                assets.Add(TotalAssets[i]);
            }
        }
        RecipeList = assets;
        CurrentPage--;
        // Back on the first page, so Previous turns off.
        if (CurrentPage == 1)
        {
            IsPreviousButtonEnable = false;
        }
        IsNextButtonEnable = true;
    }

    public class Parameters
    {
        public Parameters ()
        {
        }
    }
    public RecipeBookPanelViewModel ()
    {
    }
    /// <summary>
    /// The parameters are unused, and the list loads as soon as Init runs.
    /// </summary>
    public void Init (Parameters parameters = null)
    {
        Publish (new RemovePreBuildStructureMessage (this));
        DoLoadList();
    }
}
