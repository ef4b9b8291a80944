/*
 * Writes the value column of the status board into this TextMesh every frame, one value per line.
 * With Global.isTwoParamater set, it prints a leading blank line and then all nine values; that
 * blank line pairs with the extra tensei line in the label column. Otherwise each value appears
 * only when the matching StatusBoard table column, 2 to 10, is non-empty.
 */
using UnityEngine;

public class StatusBoard : MonoBehaviour {
	
	private DataManager DM;
	private TextMesh TM;

	// Use this for initialization
	void Start () {
		DM = SMonoBehaviour<DataManager>.Instance;
		TM = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		string txt = string.Empty;

		if(Global.isTwoParamater){
			txt += "\n";
			// N1 gives one decimal with group separators, so 12345.67 shows as 12,345.7; counts
			// formatted with G print plainly.
			txt += string.Empty + DM.sumprod.ToString("N1") + "\n";
			txt += string.Empty + DM.maxprod.ToString("N1") + "\n";
			txt += string.Empty + DM.firstProdTime + "\n";
			txt += string.Empty + DM.touchSumProd.ToString("N1") + "\n";
			txt += string.Empty + DM.touch.ToString("G") + "\n";
			txt += string.Empty + DM.enemyEncount.ToString("G") + "\n";
			txt += string.Empty + DM.enemyBreakOnApp.ToString("G") + "\n";
			txt += string.Empty + DM.enemyBreakOnBack.ToString("G") + "\n";
			txt += string.Empty + DM.enemyDamage.ToString("N1") + "\n";
		}
		else {
			if(DM.tableSomething["StatusBoard"][2] != string.Empty)
			{
				txt += string.Empty + DM.sumprod.ToString("N1") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][3] != string.Empty)
			{
				txt += string.Empty + DM.maxprod.ToString("N1") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][4] != string.Empty)
			{
				txt += string.Empty + DM.firstProdTime + "\n";
			}
			if(DM.tableSomething["StatusBoard"][5] != string.Empty)
			{
				txt += string.Empty + DM.touchSumProd.ToString("N1") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][6] != string.Empty)
			{
				txt += string.Empty + DM.touch.ToString("G") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][7] != string.Empty)
			{
				txt += string.Empty + DM.enemyEncount.ToString("G") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][8] != string.Empty)
			{
				txt += string.Empty + DM.enemyBreakOnApp.ToString("G") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][9] != string.Empty)
			{
				txt += string.Empty + DM.enemyBreakOnBack.ToString("G") + "\n";
			}
			if(DM.tableSomething["StatusBoard"][10] != string.Empty)
			{
				txt += string.Empty + DM.enemyDestroy.ToString("N1") + "\n";
			}
		}

		// If the TextMesh is missing, it is fetched again and this frame's text is not written.
		if(TM == null)
		{
			TM = GetComponent<TextMesh>();
		}
		else {
			TM.text = txt;
		}
	}
}
