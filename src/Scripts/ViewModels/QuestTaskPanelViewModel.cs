/*
 * Task panel whose Init only publishes a RemovePreBuildStructureMessage; Parameters carries no
 * data.
 */
using BrineTor.Messages;

public class QuestTaskPanelViewModel : BaseViewModel
{   
    public class Parameters
    {
        public Parameters ()
        {
        }
    }
    public QuestTaskPanelViewModel ()
    {
    }
    public void Init (Parameters parameters)
    {
        Publish (new RemovePreBuildStructureMessage (this));
    }
}
