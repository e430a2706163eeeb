using UnityEngine;

namespace Example
{
    // The scenes and prefabs the game uses, built in code with the objects and inspector values the game reads,
    // as the Unity editor would have saved them. Tests use the same builders.
    public static class Scenes
    {
        /// <summary>
        /// Start names the title scene, whose builder Register hands to Host as its last step.
        /// </summary>
        public const string Start = TitleScene.Name;

        public static void Register()
        {
            HumanPrefab.Register();
            Weapons.Register();
            Items.Register();
            Effects.Register();
            Rides.Register();
            Bots.Register();
            MatchScene.Register();
            LobbyScene.Register();
            TitleExtras.Register();
            RaceScene.Register();
            Platformer2DScene.Register();
            Host.RegisterScene(TitleScene.Name, TitleScene.Build);
        }
    }
}
