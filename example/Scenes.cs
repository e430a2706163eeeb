using UnityEngine;

namespace Example
{
    // The scenes and prefabs the jobs use, built in code with the objects and inspector values the game reads,
    // as the Unity editor would have saved them. Tests use the same builders.
    public static class Scenes
    {
        public const string Start = "0_title";

        public static void Register()
        {
            Host.RegisterScene(Start, BuildTitle);
        }

        // For now the title scene holds what already builds: a logo that JAniSimple turns.
        static void BuildTitle()
        {
            var logo = new GameObject("Logo");
            var ani = logo.AddComponent<JAniSimple>();
            Inspector.Set(ani, "target", logo.transform);
            ani.rotateBy = new Vector3(0, 90, 0);
        }
    }
}
