// Stands in for the engine's standard network script NetworkRigidbody (global namespace): a
// component that has nothing but what it inherits.
public class NetworkRigidbody : UnityEngine.MonoBehaviour {}
