using ModIO.UI;

public class SingleplayerNetworkManager : NetworkManager
{
    public SingleplayerNetworkManager()
    {
        UnityEngine.Debug.Log("starting singleplayer network manager");
    }

    public override void update(World world, InputActionManager inputActionManager)
    {
        // So that our own orb is still being updated locally
        inputActionManager.moveMyActions();

        // we also update the data of our own player, so it can be found in the player list
        PlayerData playerData = new PlayerData(SystemHolder.instance.playerId, SystemHolder.instance.playerObject);
        NetworkManager.updatePlayerData(world, playerData);
    }
}
