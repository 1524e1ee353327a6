/*
 * Times UIText.ChangeText on 1000 random strings, one per frame. Each string is twenty
 * five-character words drawn from A-Z and 0-9, each followed by a space. The average time in
 * seconds is printed at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tester : MonoBehaviour {
	public UIText test;

	IEnumerator Start(){
		// Waits one frame so that the Start methods of the scene's other components have run
		// before the first call.
		yield return null;
		int cycles = 0;
		var scores = new List<float>();
		while (cycles < 1000){
			//generate random string
			string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			string result = string.Empty;
			for (int w = 0; w < 20; w++)
			{
				for (int i = 0; i < 5; i++)
				{
					int random = Random.Range(0, chars.Length);
					result += chars[random];
				}
				result += " ";
			}

			//perform our test
			float startTime = Time.realtimeSinceStartup;
			test.ChangeText(result);
			float endTime = Time.realtimeSinceStartup;
			scores.Add(endTime - startTime);
			cycles += 1;
			yield return null;
		}
		float total = 0;
		foreach (float f in scores){
			total += f;
		}
		
		float average = total / 1000f;
		print(average);
	}
}
