// What the scenes and prefabs would hold in the Unity editor, in the plainest layout that holds
// what each scene's code looks up: objects, their components and the serialized fields a scene wires.
using System;
using System.Collections.Generic;
using System.Reflection;
using CoreGame.Code;
using CoreGame.Code.Configurations;
using DI;
using Interaction;
using Player;
using Scenes;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Content
    {
        public const int PlayerLayer = 8;
        public const int HarpoonLayer = 9;

        public static void Register()
        {
            PlayMode.AddPrefab("UI/SceneDoors", () =>
            {
                var doors = new GameObject("SceneDoors");
                Add<SceneDoors>(doors, ("_animator", doors.AddComponent<Animator>()), ("_audioSource", doors.AddComponent<AudioSource>()));
                return doors;
            });
            PlayMode.AddPrefab("UI/Settings/Settings", () => SettingsWindow(true));
            PlayMode.AddScene("Empty", () => { });
            PlayMode.AddScene("MainMenu", MainMenu);
            PlayMode.AddScene("Gameplay", () =>
            {
                Make("GameplayContainer").AddComponent<GameplayContainer>();
                Make("GameplayEntryPoint").AddComponent<GameplayEntryPoint>();
            });
            for (int number = 1; number <= 10; number++)
            {
                int next = number + 1;
                PlayMode.AddScene("Level " + number, () => Level(next));
            }
            PlayMode.AddScene("Testing", Testing);
        }

        static void MainMenu()
        {
            var menu = Make("MainMenuUI");
            Add<MainMenuUI>(menu, ("_settingsUI", SettingsWindow(false)));
            Add<MainMenuContainer>(Make("MainMenuContainer"), ("autoInjectGameObjects", new List<GameObject> { menu }));
            var sound = Make("GameSound");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<GameSound>();
        }

        static GameObject SettingsWindow(bool active)
        {
            var window = Make("Settings", active: active);
            Add<SettingsUI>(window, ("_musicVolume", window.AddComponent<Slider>()));
            return window;
        }

        /// <summary>
        /// The player in the middle; Reflect and SumDirection objects and a wall within harpoon
        /// range; the finish door below with an object beyond it; an object beyond the level edge.
        /// </summary>
        static void Level(int nextLevel)
        {
            var player = Make("Player", tag: "Player", layer: PlayerLayer);
            var body = player.AddComponent<Rigidbody2D>();
            Circle(player, 0.5f);
            var harpoonStart = Make("HarpoonStart", parent: player);
            var harpoonObject = Make("Harpoon", parent: player, tag: "Harpoon", layer: HarpoonLayer);
            Circle(harpoonObject, 0.5f);
            var harpoon = Add<Harpoon>(harpoonObject,
                ("_audioSource", harpoonObject.AddComponent<AudioSource>()),
                ("_line", harpoonObject.AddComponent<LineRenderer>()),
                ("_harpoonSource", harpoonObject.transform),
                ("_playerTransform", player.transform));
            var playerComponent = Add<Player.Player>(player,
                ("_harpoon", harpoon),
                ("_harpoonTransform", harpoonObject.transform),
                ("_harpoonStartPosition", harpoonStart.transform),
                ("_harpoonSprite", harpoonObject.AddComponent<SpriteRenderer>()),
                ("_rigidbody", body),
                ("_spriteRenderer", player.AddComponent<SpriteRenderer>()));
            var rope = Make("Rope");
            Add<DrawLine>(rope, ("_line", rope.AddComponent<LineRenderer>()), ("_player", player.transform), ("_harpoon", harpoonObject.transform));

            Interactive("Reflect", 6, 0, "Reflect");
            Interactive("SumDirection", 0, 6, "SumDirection");
            Circle(Make("Wall", -6, 0), 1.5f);
            Interactive("BeyondDoor", 0, -9, "Reflect");
            Interactive("BeyondEdge", 10, 10, "SumDirection");

            var entryPoint = Make("LevelEntryPoint");
            var levelEntryPoint = Add<LevelEntryPoint>(entryPoint, ("_player", playerComponent));
            var winObject = Make("WinUI", active: false);
            var winUI = Add<WinUI>(winObject, ("_entryPoint", levelEntryPoint));
            var pause = Make("PauseUI", active: false);
            Add<PauseUI>(pause, ("_sceneEntryPoint", levelEntryPoint));
            var door = Make("FinishDoor", 0, -6);
            Circle(door, 1).isTrigger = true;
            Add<FinishDoor>(door,
                ("_animator", door.AddComponent<Animator>()),
                ("_nextLevel", nextLevel),
                ("_levelEntryPoint", levelEntryPoint),
                ("_winUI", winUI),
                ("_winUIObject", winObject));
            var area = Make("DeathTrigger");
            Circle(area, 10).isTrigger = true;
            area.AddComponent<DeathTrigger>();
            Add<LevelContainer>(Make("LevelContainer"), ("autoInjectGameObjects", new List<GameObject> { player, pause, entryPoint }));
        }

        static void Testing()
        {
            var scope = Make("TestingScope").AddComponent<SceneContainer>();
            var player = Make("TestingPlayer", layer: PlayerLayer);
            Circle(player, 0.5f);
            var hand = Make("Hand", parent: player);
            var harpoonObject = Make("TestingHarpoon", layer: HarpoonLayer);
            Circle(harpoonObject, 0.5f);
            var harpoon = Add<TestingHarpoon>(harpoonObject,
                ("_container", scope),
                ("_rigidbody", harpoonObject.AddComponent<Rigidbody2D>()),
                ("_hand", hand.transform));
            Add<TestingPlayer>(player, ("_harpoon", harpoon));
            Interactive("Reflect", 6, 0, "Reflect");
        }

        static void Interactive(string name, float x, float y, string interaction)
        {
            var gameObject = Make(name, x, y, tag: "InteractiveObject");
            Circle(gameObject, 1.5f);
            Add<InteractiveObject>(gameObject, ("_interactionType", interaction), ("_rigidbody", gameObject.AddComponent<Rigidbody2D>()));
        }

        static GameObject Make(string name, float x = 0, float y = 0, GameObject parent = null, string tag = "Untagged", int layer = 0, bool active = true)
        {
            var gameObject = new GameObject(name) { tag = tag, layer = layer };
            gameObject.transform.position = new Vector3(x, y, 0);
            gameObject.transform.SetParent(parent?.transform);
            gameObject.SetActive(active);
            return gameObject;
        }

        static CircleCollider2D Circle(GameObject gameObject, float radius)
        {
            var collider = gameObject.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            return collider;
        }

        /// <summary>
        /// Adds the component and sets its serialized fields, as the scene file would.
        /// </summary>
        static T Add<T>(GameObject gameObject, params (string Name, object Value)[] fields) where T : Component, new()
        {
            var component = gameObject.AddComponent<T>();
            foreach (var (name, value) in fields)
            {
                FieldInfo field = null;
                for (var type = typeof(T); field == null; type = type.BaseType)
                {
                    field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                field.SetValue(component, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
            }
            return component;
        }
    }
}
