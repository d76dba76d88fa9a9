/*
 * PlaceSectors lays out a 5×5 level. LevelGeneratorSystem first decides which sides of each cell
 * are open. Each cell then gets a random chunk prefab, rotated by a random quarter turn, and its
 * door objects are switched to match the generator after correcting for that rotation. Machine
 * spawn points are collected from every chunk and shuffled. A SourceFlux prop is then allocated at
 * a fixed position. One fixed-seed Random drives every choice, so the same prefab list always
 * yields the same layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public List<GameObject> chunkPrefabs;
    public GameObject doorPrefab;
    /// <summary>
    /// Spacing between chunk origins: cell (x, y) sits at world (x*90, 0, y*90).
    /// </summary>
    const float chunkSize = 90f;

    class Sector
    {
        public GameObject sector;
        public List<PositionAndRotation> machineSpawnPoints = new List<PositionAndRotation>();
    }
    struct PositionAndRotation
    {
        public Vec3f position, eulerRotation;
    }

    public unsafe void PlaceSectors()
    {
        Debug.Log($"LevelGenerator::Start");

        int gridSize = 5;
        LevelGeneratorSystem generator = new LevelGeneratorSystem();
        generator.generate(gridSize, gridSize);

        var sectorGrid = new Array2D<Sector>(gridSize, gridSize);

        // The seed is fixed and the draws are ordered: per cell, rotation then prefab, with the
        // shuffle last. Changing that order changes the whole layout.
        var rng = new System.Random(1234);

        for (int x = 0; x < generator.width; ++x)
        {
            for (int y = 0; y < generator.width; ++y)
            {
                // A value from 0 to 3, used as the number of 90° turns about Y.
                var rotStep = rng.Next(0, 4);
                var rot = Quaternion.Euler(0, rotStep * 90f, 0);


                var chunk = Instantiate(
                    chunkPrefabs[rng.Next(chunkPrefabs.Count)],
                    new Vector3(x, 0, y) * chunkSize,
                    rot,
                    transform);
                // The name, sectorGrid.set and generator.getOpen all take y before x, so they
                // refer to the same cell.
                chunk.gameObject.name = "chunk_" + y + "_" + x;

                var sectorStruct = new Sector();

                sectorStruct.sector = chunk;
                // Each chunk prefab needs a direct child named MachineLocations. Its children's
                // world transforms, read after instantiation and rotation, become the spawn
                // points.
                var machineLocations = chunk.transform.Find("MachineLocations");
                for (int t = 0; t < machineLocations.childCount; ++t)
                {
                    sectorStruct.machineSpawnPoints.Add(new PositionAndRotation()
                    {
                        position = machineLocations.GetChild(t).position,
                        eulerRotation = machineLocations.GetChild(t).eulerAngles,
                    });
                }

                sectorGrid.set(y, x, sectorStruct);

                // Each local door side reads the generator side shifted by rotStep. For example,
                // with rotStep 1 the chunk's North door uses side 1 and its West door uses side 0.
                var realSideN = (Direction)((0 + rotStep) % 4);
                var realSideS = (Direction)((2 + rotStep) % 4);
                var realSideE = (Direction)((1 + rotStep) % 4);
                var realSideW = (Direction)((3 + rotStep) % 4);
                setDoorOpen(chunk, "North", generator.getOpen(y, x, realSideN), realSideN);
                setDoorOpen(chunk, "South", generator.getOpen(y, x, realSideS), realSideS);
                setDoorOpen(chunk, "East", generator.getOpen(y, x, realSideE), realSideE);
                setDoorOpen(chunk, "West", generator.getOpen(y, x, realSideW), realSideW);
            }
        }

        var propsToSpawn = new List<PropPrototypeId>();

        // GoalSink I mean
        {
            propsToSpawn.Add(PropPrototypeId.GoalSink);
        }

        var world = SystemHolder.instance.world;
        // The prop slot is allocated, then given its prototype, position and rotation before
        // PropLogic.setupProp runs on it.
        var sourceFlux = world.get(world.props.allocate());
        sourceFlux->prototypeId = PropPrototypeId.SourceFlux;
        sourceFlux->position = new Vec3f(160.11237f, 0.079995155f, 154.47733f);
        sourceFlux->eulerRotation = Quaternion.identity.eulerAngles;
        PropLogic.setupProp(world, sourceFlux);

        var partialMachineLocations = new List<PositionAndRotation>();
        foreach (var sector in sectorGrid.data)
        {
            partialMachineLocations.AddRange(sector.machineSpawnPoints);
        }
        // The shuffle draws from the same rng, continuing after the per-cell draws.
        partialMachineLocations.shuffle(rng);

        // Fixes colliders.
        Physics.SyncTransforms();
    }

    /// <summary>
    /// Pre-order depth-first search: each child is tested before its own subtree, and null is
    /// returned when no descendant has that exact name.
    /// </summary>
    static GameObject FindRecursive(GameObject obj, string name)
    {
        for (int i = 0; i < obj.transform.childCount; ++i)
        {
            var thisChild = obj.transform.GetChild(i).gameObject;
            if (thisChild.name == name)
                return thisChild;

            var cand = FindRecursive(thisChild, name);
            if (cand != null)
                return cand;
        }
        return null;
    }
    /// <summary>
    /// Activates exactly one of "Door.Open.&lt;side&gt;_0" and "Door.Closed.&lt;side&gt;_0"; both
    /// must exist somewhere under the chunk.
    /// </summary>
    void setDoorOpen(GameObject chunk, string side, bool open, Direction realSide)
    {
        FindRecursive(chunk, "Door.Open." + side + "_0").SetActive(open);
        FindRecursive(chunk, "Door.Closed." + side + "_0").SetActive(!open);
    }
}
