/*
 * Keeps one avatar in the scene for each other player in the world's player list. sync spawns an
 * avatar under the live-list object for each filled slot that is not the local player and has no
 * avatar yet. It then copies the slot's position to the avatar and its rotation to the avatar's
 * head. Last, it destroys avatars whose id no longer appears in any slot. livePlayers pairs each
 * id with its spawned instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OtherPlayerSyncer
{
    struct LivePlayer
    {
        public NetUid playerId;
        public OtherPlayerBehaviour playerGameObject;
    }

    World world;

    List<LivePlayer> livePlayers;

    OtherPlayerBehaviour otherPlayerPrefab;

    public OtherPlayerSyncer(World world)
    {
        this.world = world;
        this.livePlayers = new List<LivePlayer>();

        otherPlayerPrefab = Resources.Load<OtherPlayerBehaviour>("OtherPlayer");
        // The prefab must exist in Resources under "OtherPlayer".
        SUtil.ReleaseAssert(otherPlayerPrefab != null);
    }

    public void sync()
    {
        for (int i = 0; i < PlayerDataList.Count; i++)
        {
            PlayerData playerData = world.data.players.get(i);
            if (playerData.id.Equals(NetUid.Empty))
            {
                continue;
            }
            if (playerData.id.Equals(SystemHolder.instance.playerId))
            {
                continue;
            }

            int livePlayerIndex = -1;
            // A linear search by id; the match is not kept between calls, so this runs for every
            // player on every sync.
            for (int j = 0; j < livePlayers.Count; j++)
            {
                LivePlayer livePlayer = livePlayers[j];
                if (livePlayer.playerId.Equals(playerData.id))
                {
                    livePlayerIndex = j;
                    break;
                }
            }

            if (livePlayerIndex == -1)
            {
                livePlayerIndex = livePlayers.Count;
                livePlayers.Add(new LivePlayer
                {
                    playerId = playerData.id,
                    playerGameObject = MonoBehaviour.Instantiate(otherPlayerPrefab, SystemHolder.instance.liveListObject.transform)
                });
            }

            // now set the player data
            OtherPlayerBehaviour behaviour = livePlayers[livePlayerIndex].playerGameObject;
            behaviour.transform.transform.position = playerData.position;
            // Only the head is rotated; the avatar's root transform gets only the position.
            Quaternion headTargetRotation = behaviour.head.transform.rotation;
            headTargetRotation.eulerAngles = playerData.rotation;
            behaviour.head.transform.rotation = headTargetRotation;
        }

        // a player no longer listed has left: their avatar goes
        for (int j = livePlayers.Count - 1; j >= 0; j--)
        {
            // The outer loop runs from the end, so RemoveAt(j) never shifts an entry that has not
            // been checked yet. An avatar stays only if its id matches some slot.
            bool listed = false;
            for (int i = 0; i < PlayerDataList.Count; i++)
            {
                listed |= world.data.players.get(i).id.Equals(livePlayers[j].playerId);
            }
            if (!listed)
            {
                MonoBehaviour.Destroy(livePlayers[j].playerGameObject.gameObject);
                livePlayers.RemoveAt(j);
            }
        }
    }
}
