using System.Collections.Generic;

/// Collects the player's actions (myInputActions) and the actions to apply this tick (inputActions).
public class InputActionManager
{
    public List<InputAction> myInputActions = new List<InputAction>();
    public List<InputAction> inputActions = new List<InputAction>();

    public void add(InputAction action)
    {
        myInputActions.Add(action);
    }

    public void moveMyActions()
    {
        inputActions.AddRange(myInputActions);
        myInputActions.Clear();
    }

    public static void apply(World world, List<InputAction> actions)
    {
        foreach (InputAction action in actions)
        {
            applyAction(world, action);
        }
        actions.Clear();
    }

    static void applyAction(World world, InputAction action)
    {
        switch (action.type)
        {
            // one case for each InputActionType, handing on to PropLogic's rules
            default:
                break;
        }
    }
}
