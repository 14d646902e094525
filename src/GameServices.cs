/*
 * Plain serializable request-body classes whose public string fields hold user and table
 * identifiers for server requests.
 */
using UnityEngine;


#region request body classes

#region Withdraw
[System.Serializable]
public class GetSupportMessageData
{
	public string userId;
	public string game;
}

[System.Serializable]
public class GetTransactionData
{
	public string userId;
}
[System.Serializable]
public class GetRoundResults
{
	public string userId;
	public string tableId;
}


#endregion
#endregion
