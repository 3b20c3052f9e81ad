// Stand-in of the Unity engine (placeholder until the core lands).
namespace UnityEngine { }
