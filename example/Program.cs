/*
 * Drives the plugin by hand through the stub engine. Each helper builds game objects and sends
 * them the engine messages a live game would send. Main builds a recipe of 10 wood and 2 iron,
 * opens a scene holding a stonecutter prefab, and prints three recipes to compare: the prefab's, a
 * clone's placed while the scene is open, and a clone's placed after the scene gets OnDestroy.
 */
using System;
using System.Linq;
using AltStonecutter;
using UnityEngine;

namespace Example
{
    // Plays the BepInEx loader and the game: loads the plugin, wakes a scene and places stonecutters.
    public static class Program
    {
        public static void Main()
        {
            LoadPlugin();
            ItemDrop wood = Item("Wood");
            ItemDrop iron = Item("Iron");
            Piece.Requirement[] recipe = { Requirement(wood, 10), Requirement(iron, 2) };
            Piece prefab = NewPiece("piece_stonecutter", recipe);
            // Bronze is registered only among the scene's prefabs and is not part of the recipe.
            ZNetScene scene = OpenScene(wood, iron, Item("Bronze"), prefab);
            Console.WriteLine("Prefab recipe: " + Recipe(prefab));
            Console.WriteLine(
                "Placed recipe: " + Recipe(Place("piece_stonecutter(Clone)", recipe)));
            // The stub engine never sends OnDestroy on its own, so the scene close is sent by
            // hand; the placement after it shows the state once the scene is gone.
            scene.gameObject.SendMessage("OnDestroy");
            Console.WriteLine(
                "After scene close: " + Recipe(Place("piece_stonecutter(Clone)", recipe)));
        }

        public static void LoadPlugin()
        {
            GameObject loader = new GameObject("BepInEx_Manager");
            loader.AddComponent<Plugin>();
            loader.SendMessage("Awake");
        }

        public static ItemDrop Item(string name)
        {
            return new GameObject(name).AddComponent<ItemDrop>();
        }

        public static Piece.Requirement Requirement(ItemDrop item, int amount)
        {
            return new Piece.Requirement { m_resItem = item, m_amount = amount };
        }

        public static Piece NewPiece(string name, params Piece.Requirement[] resources)
        {
            Piece piece = new GameObject(name).AddComponent<Piece>();
            piece.m_resources = resources;
            return piece;
        }

        /// <summary>
        /// Place differs from NewPiece only in sending Awake, which stands for the game creating a
        /// piece in the world.
        /// </summary>
        public static Piece Place(string name, params Piece.Requirement[] resources)
        {
            Piece piece = NewPiece(name, resources);
            piece.gameObject.SendMessage("Awake");
            return piece;
        }

        /// <summary>
        /// The prefabs are added before Awake is sent, so a reaction to the scene's Awake can
        /// already find them by name.
        /// </summary>
        public static ZNetScene OpenScene(params Component[] prefabs)
        {
            ZNetScene scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
            scene.m_prefabs.AddRange(prefabs.Select(prefab => prefab.gameObject));
            scene.gameObject.SendMessage("Awake");
            return scene;
        }

        /// <summary>
        /// Joins amount and item name per entry, e.g. 10 of Wood and 2 of Iron give "10 Wood, 2
        /// Iron"; a null entry would throw here.
        /// </summary>
        private static string Recipe(Piece piece)
        {
            return string.Join(", ", piece.m_resources.Select(
                requirement => requirement.m_amount + " " + requirement.m_resItem.gameObject.name));
        }
    }
}
