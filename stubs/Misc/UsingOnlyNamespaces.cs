// Stand-ins for the namespaces of Asset Store packages that src imports but whose members it never calls (LitJson, Emerald AI,
// Civilization Building System, Highlighting System, HUD Navigation System, PathologicalGames, GameAnalytics, Curved UI; none
// can be had here): a namespace exists for a referencing assembly only when it holds a type, so each gets one placeholder.
namespace LitJson { public static class LitJsonPlaceholder { } }
namespace EmeraldAI { public static class EmeraldAIPlaceholder { } }
namespace EmeraldAI.CameraSystem { public static class EmeraldAICameraSystemPlaceholder { } }
namespace CivilizationBuildingSystem { public static class CivilizationBuildingSystemPlaceholder { } }
namespace HighlightingSystem { public static class HighlightingSystemPlaceholder { } }
namespace SickscoreGames.HUDNavigationSystem { public static class HUDNavigationSystemPlaceholder { } }
namespace PathologicalGames { public static class PathologicalGamesPlaceholder { } }
namespace GameAnalyticsSDK { public static class GameAnalyticsSDKPlaceholder { } }
namespace CurvedUI { public static class CurvedUIPlaceholder { } }
