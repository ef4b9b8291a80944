using UnityEngine;
using System;

/// <summary>
/// レビューのお願いを出すタイミングの管理。
/// </summary>
public class ReviewManager : SMonoBehaviour<ReviewManager>
{
	public static ReviewManager instance { get { return Instance; } }

	public void CheckPoint_Start(){
		throw new NotImplementedException("ReviewManager.CheckPoint_Start: issue 7");
	}

	public void CheckPoint_Tap(double touch){
		throw new NotImplementedException("ReviewManager.CheckPoint_Tap: issue 7");
	}

	public void CheckPoint_Share(){
		throw new NotImplementedException("ReviewManager.CheckPoint_Share: issue 7");
	}

	public bool InvisibleWallButton(){
		throw new NotImplementedException("ReviewManager.InvisibleWallButton: issue 7");
	}
}
