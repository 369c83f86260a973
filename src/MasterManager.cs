using UnityEngine;

public partial class MasterManager : Singleton<MasterManager>
{
    const string rtLastID = "rtLastID";

    public void startUp(){
		PView.group = 101;
	}

    public void reqID(string clientName, int oldID)
    {
    }

    public void sayHelloFromMaster(int playerID)
    {
		if (!PhotonNetwork.isMasterClient)
			return;

		if(playerID==1)
			GameManager.instance.wasMasterClient=true;
		else
			GameManager.instance.wasMasterClient=false;
	
		PView.RPC(rtLastID, PhotonTargets.All, PhotonNetwork.maxConnections);
    }

    public void sendLastID(string clientName)
    {
    }

    public void respondToID(int playerID, int maxID)
    {
    }

    public void sendRTLastID()
    {
    }

    public void respondToRTID(int playerID, int lastID)
    {
    }
}
