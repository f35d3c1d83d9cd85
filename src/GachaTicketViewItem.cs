/*
 * Holds the icon images and the two texts that GachaTicket fills in for each ticket row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaTicketViewItem : MonoBehaviour
{
	[SerializeField]
	internal Image[] m_Icons;

	[SerializeField]
	internal Text bodyText;
	[SerializeField]
	internal Text infoText;

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
