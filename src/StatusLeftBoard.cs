/*
 * Writes the label column of the status board each frame from StatusBoard table columns 2 to 10,
 * one per line, even when a column is empty. With Global.isTwoParamater set, a first line joining
 * DM.tensei with column 1 comes before them.
 */
using UnityEngine;

public class StatusLeftBoard : MonoBehaviour {

	private DataManager DM;

	// Use this for initialization
	void Start () {
		DM = SMonoBehaviour<DataManager>.Instance;
	}
	
	// Update is called once per frame
	void Update () {
		if(Global.isTwoParamater){
			string txt = string.Empty;

			txt += DM.tensei + DM.tableSomething["StatusBoard"][1] + "\n";
			txt += DM.tableSomething["StatusBoard"][2] + "\n";
			txt += DM.tableSomething["StatusBoard"][3] + "\n";
			txt += DM.tableSomething["StatusBoard"][4] + "\n";
			txt += DM.tableSomething["StatusBoard"][5] + "\n";
			txt += DM.tableSomething["StatusBoard"][6] + "\n";
			txt += DM.tableSomething["StatusBoard"][7] + "\n";
			txt += DM.tableSomething["StatusBoard"][8] + "\n";
			txt += DM.tableSomething["StatusBoard"][9] + "\n";
			txt += DM.tableSomething["StatusBoard"][10] + "\n";
		
			// GetComponent is called each frame because no TextMesh reference is cached.
			GetComponent<TextMesh>().text = txt;
		}
		else {
			string txt = string.Empty;

			txt += DM.tableSomething["StatusBoard"][2] + "\n";
			txt += DM.tableSomething["StatusBoard"][3] + "\n";
			txt += DM.tableSomething["StatusBoard"][4] + "\n";
			txt += DM.tableSomething["StatusBoard"][5] + "\n";
			txt += DM.tableSomething["StatusBoard"][6] + "\n";
			txt += DM.tableSomething["StatusBoard"][7] + "\n";
			txt += DM.tableSomething["StatusBoard"][8] + "\n";
			txt += DM.tableSomething["StatusBoard"][9] + "\n";
			txt += DM.tableSomething["StatusBoard"][10] + "\n";

			GetComponent<TextMesh>().text = txt;
		}
	}
}
