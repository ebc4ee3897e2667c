// The AI scene: the earlier AI character (CharController with Movement, NavMeshAgent and an ActionPlayer
// running ChaseAction, RandomMoveAction and RandomWaitAction) and the target it chases.
using System.Collections.Generic;
using AK.AI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;

namespace Start
{
    public static class AIScene
    {
        /// <summary>A placeholder atlas of two dress-up regions.</summary>
        const string DressAtlas = "\ndress.png\nsize: 64,64\nhat\n  xy: 0, 0\nglasses\n  xy: 32, 0\n";

        /// <summary>
        /// Builds the scene in order: the target, then the character and its components, then
        /// CharController's non-public fields set by reflection, and w.Activate only after all of
        /// them are set.
        /// </summary>
        public static void Build()
        {
            var w = new Wiring();
            var target = w.Root("Target");
            target.transform.position = new Vector3(6, 3, 0);
            var provider = target.AddComponent<PosProvider>();

            var character = w.Root("AICharacter");
            character.transform.position = new Vector3(-4, 1, 0);
            var agent = character.AddComponent<NavMeshAgent>();
            var move = character.AddComponent<Movement>();
            move.agent = agent;
            var player = character.AddComponent<ActionPlayer>();
            player.actions.AddRange(new BaseAction[] { new ChaseAction(), new RandomMoveAction(), new RandomWaitAction() });
            var controller = character.AddComponent<CharController>();
            // The atlas wraps the placeholder text as a TextAsset and reaches CharController as a
            // one-element array through the atlasAssets entry below.
            var atlas = new SpineAtlasAsset { name = "dress", atlasFile = new TextAsset(DressAtlas) };
            var fields = new Dictionary<string, object>
            {
                { "myAgent", agent }, { "move", move }, { "actionPlayer", player }, { "_Target", provider },
                { "targetList", new List<GameObject> { target } }, { "atlasAssets", new[] { atlas } },
                { "walkAnim_basic", "walk_basic" }, { "walkAnim_hot", "walk_hot" }, { "walkAnim_refreshing", "walk_refreshing" },
                { "idle_basicAnim", "idle_basic" }, { "idle_hotAnim", "idle_hot" },
                { "idle_refreshingAnim", "idle_refreshing" },
            };
            // Only non-public instance fields match; GetField returns null for a key that is
            // public or missing, and SetValue on that null then throws, so every key must be a
            // private field name of CharController.
            const System.Reflection.BindingFlags own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            foreach (var f in fields)
                typeof(CharController).GetField(f.Key, own).SetValue(controller, f.Value);
            w.Fill(controller);
            // The hot and love dialogs show when the character's state calls for them.
            foreach (var dialog in new[] { "hotDialogObj", "loveDialogObj" })
                ((GameObject)typeof(CharController).GetField(dialog, own).GetValue(controller)).SetActive(false);
            // Called without includeInactive, so skeletons on inactive objects, such as the
            // dialogs switched off just above, are not set to loop.
            foreach (var s in controller.GetComponentsInChildren<SkeletonAnimation>())
                s.loop = true;
            w.Activate();
        }
    }
}
