/*
 * Quest panel whose Init only publishes a RemovePreBuildStructureMessage; Parameters carries no
 * data.
 */
using BrineTor.Messages;

public class QuestPanelViewModel : BaseViewModel
{
    public class Parameters
    {
        public Parameters ()
        {
        }
    }
    public QuestPanelViewModel ()
    {
    }
    public void Init (Parameters parameters)
    {
        Publish (new RemovePreBuildStructureMessage (this));
    }
}
