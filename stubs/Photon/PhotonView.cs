// Stand-in for Photon PUN classic's PhotonView and Photon.MonoBehaviour (its photonView property).
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

/// <summary>A networked object's identity: viewID (owner * 1000 + n; scene views below 1000), owner, RPCs.
/// A view whose viewID is still 0 when it awakes (or is read) is a scene view and gets a free id below 1000;
/// the host may set viewID itself while building a scene (before the objects awake).</summary>
public class PhotonView : Photon.MonoBehaviour
{
    int viewIdField;
    object[] instantiationDataField;
    internal int instantiationId;

    public int ownerId;
    public int group;

    public int viewID
    {
        get
        {
            if (viewIdField == 0 && gameObject != null && !gameObject.isAsset && this) PhotonNetwork.AssignSceneViewId(this);
            return viewIdField;
        }
        set => PhotonNetwork.SetViewId(this, value);
    }
    internal int rawViewId { get => viewIdField; set => viewIdField = value; }

    public object[] instantiationData { get => instantiationDataField; set => instantiationDataField = value; }
    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);
    public bool isMine => ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient);

    void Awake()
    {
        if (viewIdField == 0) PhotonNetwork.AssignSceneViewId(this);
    }

    void OnDestroy() => PhotonNetwork.Unregister(this);

    public static PhotonView Find(int viewID) => PhotonNetwork.FindView(viewID);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) => PhotonNetwork.RPC(this, methodName, target, parameters);
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) => PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);

    public override string ToString() => "View (0)" + viewIdField + " on " + (gameObject != null ? gameObject.name : "GO==null") + (viewIdField > 0 && viewIdField < PhotonNetwork.MAX_VIEW_IDS ? " (scene)" : "");
}
