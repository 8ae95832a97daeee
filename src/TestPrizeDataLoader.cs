/*
 * Loads three prize lists into DailySpinDataManager when its data is null or empty, then sets the
 * spin popup's toggles to index 1.
 */
using UnityEngine;

public class TestPrizeDataLoader : MonoBehaviour {

    [SerializeField]
    SpinPopup spinPopup;
    public KindOfPrize kindofprize = KindOfPrize.first;
    int currentSelectedIndex = 1;

	// Use this for initialization
    void Start()
    {
        // Loading is skipped when data is already present, so a second start does not load the
        // lists again.
        if (DailySpinDataManager.Data == null || DailySpinDataManager.Data.Count == 0)
        {
            DailySpinDataManager.LoadData("PrizeList01");
            DailySpinDataManager.LoadData("PrizeList02");
            DailySpinDataManager.LoadData("PrizeList03");
            
            spinPopup.SetToggleValues(currentSelectedIndex);
        }
	}
	
	// Update is called once per frame
	void Update () {}
}
