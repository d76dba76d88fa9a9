// PlayScene's level design utilities, set up as level design sets them in the editor, each on an object named after
// its behaviour for `call NAME METHOD`; they stand at x > 200, z = -100, away from the play area and the chunk grid
// (PlaceSectors lays its 5 x 5 chunks of 90 from the world's origin wherever its object stands, and adds the SourceFlux at (160, 0, 154)).
using System.Linq;
using UnityEngine;

static class LevelDesign
{
    public static void Build()
    {
        // Each utility sits 10 apart along x, so their objects and child points never overlap.
        Make("LevelGenerator", 200f).AddComponent<LevelGenerator>().chunkPrefabs.Add(Resources.Load<GameObject>("Level/PlainChunk"));

        var decorations = new[] { Resources.Load<GameObject>("Level/Crate"), Resources.Load<GameObject>("Level/Barrel") };
        // The next line finds that deck with GetComponent, so the AddComponent here must come
        // first.
        var placer = Make("PrefabRandomPlacer", 210f, 4).AddComponent<PrefabRandomPlacer>(); // brings its own deck
        placer.positionDeck = placer.GetComponent<RandomTransformSelector>();
        placer.objectsToPlace = decorations;
        var spawner = Make("PrefabSpawner", 220f).AddComponent<PrefabSpawner>();
        spawner.prefabs = decorations;
        spawner.quantityOfEach = 3;

        // two decks of spawn points and the selector that draws across them
        Make("RandomTransformSelector", 230f, 3).AddComponent<RandomTransformSelector>().deckType = "spawn";
        Make("RandomTransformSelector2", 240f, 3).AddComponent<RandomTransformSelector>().deckType = "spawn";
        var selectors = Make("RandomTransformSelectorSelector", 250f).AddComponent<RandomTransformSelectorSelector>();
        selectors.deckType = "spawn";
        // Added to the selector's own object, because ResetDecksOnStart looks the selector up with
        // GetComponent on itself.
        selectors.gameObject.AddComponent<ResetDecksOnStart>();

        Make("RandomDecoration", 260f, 3).AddComponent<RandomDecoration>();
        var mesh = Make("RandomMeshOnStart", 270f);
        mesh.AddComponent<MeshFilter>();
        mesh.AddComponent<MeshRenderer>();
        mesh.AddComponent<RandomMeshOnStart>().meshOptions = new[] { "Crate", "Barrel", "Junk" }.Select(m => Resources.Load<Mesh>("Meshes/" + m)).ToArray();
        Make("RandomCompassRotationOnStart", 280f).AddComponent<RandomCompassRotationOnStart>();
    }

    // what the prop trigger does, once the decks are awake, before anything draws from them (ResetDecks takes the origin deck)
    class ResetDecksOnStart : MonoBehaviour
    {
        /// <summary>
        /// Start, not Awake, so every selector added in Build has run its own Awake first.
        /// </summary>
        void Start() => GetComponent<RandomTransformSelectorSelector>().ResetDecks(null);
    }

    // an object at (x, 0, -100) with numbered child points 2 apart
    static GameObject Make(string name, float x, int points = 0)
    {
        var o = new GameObject(name);
        o.transform.position = new Vector3(x, 0f, -100f);
        for (int i = 0; i < points; i++)
        {
            var point = new GameObject(name + "Point" + i).transform;
            // false keeps the child's local transform, so the localPosition set next is its whole
            // offset from the parent.
            point.SetParent(o.transform, false);
            // With three points they sit at local z 0, 2 and 4, which is world z -100, -98 and
            // -96.
            point.localPosition = new Vector3(0f, 0f, 2f * i);
        }
        return o;
    }
}
