/*
 * Serializable record of a coin pack's amount, price and discount percentage.
 */
using UnityEngine;

[System.Serializable]
public class CoinData {

	public int ID;
	public int coins;
	public int price;
	public int discountPercentage;
}
