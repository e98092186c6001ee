// Stand-in for namespaces that the game's scripts import but call nothing from (DOTween, Unity's
// EventSystems and UIElements): one empty type in each lets their using directives compile.
namespace DG.Tweening { public class Placeholder { } }
namespace UnityEngine.EventSystems { public class Placeholder { } }
namespace UnityEngine.UIElements { public class Placeholder { } }
