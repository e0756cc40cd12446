/*
 * Empty task element; all its behavior comes from BaseItemElementViewModel.
 */
using Newtonsoft.Json;
using BrineTor.ViewModels;
using BrineTor.Models;
using BrineTor.Services;

public class QuestTaskElementViewModel : BaseItemElementViewModel
{
    public QuestTaskElementViewModel ()
    {
    }
}
