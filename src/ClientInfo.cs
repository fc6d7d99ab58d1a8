/*
 * A connected client's id, network player, network view and package queues.
 */
using UnityEngine;

public class ClientInfo
{
	public int clientId;

	public NetworkPlayer networkPlayer;

	public NetworkView networkView;

	public PackageQueue[] netConnection;
}
