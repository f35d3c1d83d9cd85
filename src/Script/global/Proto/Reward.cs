/*
 * Reward item entry with an id, category, name, status and shop image.
 */
using System;

[Serializable]
public class RewardInfoData
{
	public int    item_id;
	public int    category;
	public string name;
	public int    status;
	public string shopimage;
}
