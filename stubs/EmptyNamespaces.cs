// Stand-in of libraries the scripts import but take no type from: each namespace is declared empty.
namespace AiryUI.SignalSystem { }
namespace AiryUI.ViewSystem { }
namespace CSNovel { }
namespace TweakUtils { }
namespace DragAndDrop { }
namespace UniExtensions { }
namespace SimpleJSON { }
namespace UnityEngine.UI.Extensions { }
namespace UnityEngine.Networking { }
namespace ExitGames.Client.Photon.LoadBalancing { }
namespace UnityEngine.Serialization { }
