// Stand-in for Photon Fusion (NetworkTransform): teleports move the object's own transform at once.
using UnityEngine;

namespace Fusion
{
    public class NetworkTransform : NetworkBehaviour
    {
        public void TeleportToPosition(Vector3 position) => transform.position = position;
        public void TeleportToRotation(Quaternion rotation) => transform.rotation = rotation;
    }
}
