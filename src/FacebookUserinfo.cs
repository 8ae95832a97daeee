/*
 * Plain data record for a Facebook user's id, names, gender and business token.
 */
using UnityEngine;

public class FacebookUserInfo
{
	public string id;
	public string first_name;
	public string last_name;
	public string gender;
	public string token_for_business;
}
