/*
 * Several parts of level generation are covered here: the maze from LevelGeneratorSystem, the
 * chunk grid from LevelGenerator.PlaceSectors, and the transform decks that random placement draws
 * from. withChildren builds a parent with children spaced one unit apart along z. A
 * RandomTransformSelector on it becomes a deck of those children, and a
 * RandomTransformSelectorSelector draws across every deck that shares its deckType. Tests that
 * need their own decks use a fresh Guid as the type, so only the decks made in that test match.
 * Prefabs and meshes come from Resources, and Dispose destroys the scene after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Level generation and the scene utilities that level design triggers.
public unsafe class LevelGenerationTests : IDisposable
{
    public void Dispose() => Engine.DestroyScene(); // the objects each test made
    /// <summary>
    /// Cast to Direction, side indexes this table. The opposite side is (side + 2) % 4, so Up (0)
    /// pairs with Down (2).
    /// </summary>
    static readonly (int dx, int dy)[] steps = { (0, -1), (1, 0), (0, 1), (-1, 0) }; // by Direction: Up, Right, Down, Left

    static GameObject withChildren(int count, float x = 0)
    {
        var o = new GameObject("Points");
        for (int i = 0; i < count; i++)
        {
            var child = new GameObject("Point" + i).transform;
            child.SetParent(o.transform, false);
            child.localPosition = new Vector3(0, 0, i);
        }
        o.transform.position = new Vector3(x, 0, 0);
        return o;
    }

    static RandomTransformSelector deck(string type, int count)
    {
        var selector = withChildren(count).AddComponent<RandomTransformSelector>();
        selector.deckType = type;
        return selector;
    }

    static RandomTransformSelectorSelector selectorOf(string type, RandomTransformSelector origin)
    {
        var selector = new GameObject("Selectors").AddComponent<RandomTransformSelectorSelector>();
        selector.deckType = type;
        selector.ResetDecks(origin);
        return selector;
    }

    static GameObject[] decorations => new[] { Resources.Load<GameObject>("Level/Crate"), Resources.Load<GameObject>("Level/Barrel") };

    [Theory]
    [InlineData(5, 5)]
    [InlineData(9, 4)]
    [InlineData(8, 4)]
    public void MazeReachesEveryCellAndEachWallAgreesFromBothSides(int width, int height)
    {
        var maze = new LevelGeneratorSystem();
        // The walk is a breadth-first search from (0, 0) through open walls. Every outer wall must
        // be closed, and each inner wall must read the same from both cells. Reaching width *
        // height cells (25 for 5 by 5) proves the maze is connected.
        maze.generate(width, height);
        var seen = new HashSet<(int, int)> { (0, 0) };
        var todo = new Queue<(int, int)>(seen);
        while (todo.TryDequeue(out var cell))
            for (int side = 0; side < 4; side++)
            {
                var (x, y) = (cell.Item1 + steps[side].dx, cell.Item2 + steps[side].dy);
                bool open = maze.getOpen(cell.Item1, cell.Item2, (Direction)side);
                if (x < 0 || y < 0 || x >= width || y >= height)
                    Assert.False(open);
                else
                    Assert.Equal(open, maze.getOpen(x, y, (Direction)((side + 2) % 4)));
                var next = (x, y);
                if (open && seen.Add(next))
                    todo.Enqueue(next);
            }
        Assert.Equal(width * height, seen.Count);
    }

    [Fact]
    public void PlaceSectorsLaysTheChunkGridWithTheMazesDoorsAndAddsTheSourceFlux()
    {
        if (PropPrototypes.instance == null)
            SystemInit.init(); // as SystemHolder.Awake does
        var world = new World();
        // The world is registered with a holder so the props that PlaceSectors adds go into it.
        TestWorld.holder(world);
        var generator = new GameObject("LevelGenerator").AddComponent<LevelGenerator>();
        generator.chunkPrefabs.Add(Resources.Load<GameObject>("Level/PlainChunk"));
        generator.PlaceSectors();

        // This maze is the reference for the door checks, so the assertions rely on generate(5, 5)
        // producing the same maze that PlaceSectors used.
        var maze = new LevelGeneratorSystem();
        maze.generate(5, 5);
        Assert.Equal(25, generator.transform.childCount);
        foreach (Transform chunk in generator.transform)
        {
            // Chunks are 90 units apart. A chunk at (180, 0, 90) has x 2 and z 1, so its name must
            // be chunk_1_2.
            int x = (int)MathF.Round(chunk.position.x / 90f), z = (int)MathF.Round(chunk.position.z / 90f);
            Assert.Equal($"chunk_{z}_{x}", chunk.name);
            foreach (var side in new[] { "North", "East", "South", "West" })
            {
                var open = chunk.Find("Door.Open." + side + "_0");
                bool isOpen = open.gameObject.activeSelf;
                // Of each door's Open and Closed objects, exactly one is active.
                Assert.NotEqual(isOpen, chunk.Find("Door.Closed." + side + "_0").gameObject.activeSelf);
                // chunk (x, z) is maze cell (z, x): the maze's Up is world -x, Right +z, Down +x, Left -z, so a
                // doorway that two chunks share follows the one maze wall between them from both sides
                var d = open.position - chunk.position;
                // The sign of the door's offset from the chunk centre, with a 1-unit margin, picks
                // the maze side.
                var mazeSide = d.x < -1 ? Direction.Up : d.z > 1 ? Direction.Right : d.x > 1 ? Direction.Down : Direction.Left;
                Assert.Equal(maze.getOpen(z, x, mazeSide), isOpen);
            }
        }

        // The source flux is expected in the first prop slot, with its node 0 resolving in the
        // world.
        var flux = world.props.slabs.get(0);
        Assert.True(flux->slabHeader.allocated && flux->prototypeId == PropPrototypeId.SourceFlux);
        Assert.True(world.tryGet(flux->getNode(0)) != null);
    }

    [Fact]
    public void ADeckDrawsEachTransformOnceThenRunsOut()
    {
        var selector = deck("single", 4);
        // Sorted by name, Point0 to Point3 match the child order, so the four draws are exactly
        // the four children with none repeated. A fifth draw throws.
        Assert.Equal(selector.transform.Cast<Transform>(), Enumerable.Range(0, 4).Select(_ => selector.DrawRandomTransform()).OrderBy(t => t.name));
        Assert.Throws<IndexOutOfRangeException>(() => selector.DrawRandomTransform());
    }

    [Fact]
    public void TheSelectorSelectorDrawsEachTransformOfItsTypesDecksButNotTheOrigins()
    {
        string type = Guid.NewGuid().ToString();
        var origin = deck(type, 2);
        var a = deck(type, 2);
        var b = deck(type, 1);
        deck("other", 2);
        // The origin deck is passed to ResetDecks. The draws below never return its children, and
        // the "other" deck does not match the type either.
        var selector = selectorOf(type, origin);

        // The two matching decks hold 2 + 1 = 3 transforms. Three distinct draws use them all, and
        // the next draw returns null instead of throwing.
        var drawn = Enumerable.Range(0, 3).Select(_ => selector.DrawRandomTransform()).ToList();
        Assert.Equal(3, drawn.Distinct().Count());
        Assert.All(drawn, t => Assert.True(t.parent == a.transform || t.parent == b.transform));
        Assert.Null(selector.DrawRandomTransform());

        string other = Guid.NewGuid().ToString();
        deck(other, 0); // a deck with no points is empty from the start
        Assert.Null(selectorOf(other, null).DrawRandomTransformWithTimes(0));
    }

    [Fact]
    public void DrawingWithTimesSkipsDecksThatHadTheirDraws()
    {
        string type = Guid.NewGuid().ToString();
        var a = deck(type, 3);
        var b = deck(type, 3);
        var selector = selectorOf(type, null);

        // With times 0, the two draws come from different decks, and a third returns null once
        // each deck has had one draw.
        Assert.NotSame(selector.DrawRandomTransformWithTimes(0).parent, selector.DrawRandomTransformWithTimes(0).parent);
        Assert.Null(selector.DrawRandomTransformWithTimes(0));
        // With times 1, one more draw is allowed, so 6 - 3 = 3 transforms stay undrawn.
        selector.DrawRandomTransformWithTimes(1);
        Assert.Equal(3, a.GetUndrawn() + b.GetUndrawn());
    }

    [Theory]
    [InlineData(PrefabRandomPlacer.PlaceMode.OneOfEach, 2)]
    [InlineData(PrefabRandomPlacer.PlaceMode.OneRandomChoice, 1)]
    public void ThePlacerPutsItsPrefabsOnDrawnTransforms(PrefabRandomPlacer.PlaceMode mode, int placed)
    {
        // Each mode gets its own x (1000 or 1100), so the test can find its clones by position
        // without seeing clones from the other case.
        float x = 1000 + 100 * (int)mode;
        var placer = withChildren(3, x).AddComponent<PrefabRandomPlacer>(); // brings its deck
        placer.positionDeck = placer.GetComponent<RandomTransformSelector>();
        placer.mode = mode;
        placer.objectsToPlace = decorations;
        // OneOfEach places both decoration prefabs, and OneRandomChoice places one. Each clone
        // must sit on a transform the deck marks as drawn.
        placer.Place();

        var drawn = placer.positionDeck.GetTransforms().Where(d => d.drawn).Select(d => d.transform.position).ToList();
        var clones = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Where(m => m.transform.position.x == x).ToList();
        Assert.Equal(placed, drawn.Count);
        Assert.Equal(placed, clones.Count);
        Assert.All(clones, c => Assert.Contains(c.transform.position, drawn));
    }

    [Fact]
    public void TheSpawnerMakesItsQuantityOfEachPrefabUnderItself()
    {
        var spawner = new GameObject("Spawner").AddComponent<PrefabSpawner>();
        spawner.quantityOfEach = 3;
        spawner.prefabs = decorations;
        // 3 of each of the two prefabs gives six children, which are checked sorted by name.
        spawner.Generate();
        var names = spawner.transform.Cast<Transform>().Select(t => t.name).Order();
        Assert.Equal(new[] { "Barrel(Clone)", "Barrel(Clone)", "Barrel(Clone)", "Crate(Clone)", "Crate(Clone)", "Crate(Clone)" }, names);
    }

    [Fact]
    public void DecorationMeshAndCompassPickOneOfTheirOptions()
    {
        var decoration = withChildren(3).AddComponent<RandomDecoration>();
        // Of the three children, exactly one must be left active.
        decoration.MakeRandomSelection();
        Assert.Single(decoration.transform.Cast<Transform>(), t => t.gameObject.activeSelf);

        var filter = new GameObject("Mesh").AddComponent<MeshFilter>();
        var mesh = filter.gameObject.AddComponent<RandomMeshOnStart>();
        mesh.meshOptions = new[] { Resources.Load<Mesh>("Meshes/Crate"), Resources.Load<Mesh>("Meshes/Barrel") };
        mesh.Generate();
        Assert.Contains(filter.mesh, mesh.meshOptions);

        var compass = new GameObject("Compass").AddComponent<RandomCompassRotationOnStart>();
        compass.transform.localEulerAngles = new Vector3(0, 45, 0);
        // From a 45° start, the rotation must land on a multiple of 90° about y.
        compass.Rotate();
        Assert.Equal(0, (int)MathF.Round(compass.transform.localEulerAngles.y) % 90);
    }
}
