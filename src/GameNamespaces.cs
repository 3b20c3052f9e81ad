// The game's own namespaces that scripts import but whose types are not part of this client.
namespace ERA { }
namespace Era.Domain { }
namespace Models { }
namespace Common.Fetchers { }
namespace AssemblyCSharp { }
namespace GameUI.ServerNotification { }
