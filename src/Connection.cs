using UnityEngine;
using System;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// Talks to the score server through WWW: the title's running text, codes for continues, sign-in
/// and scores. The server's address is the setting GAME_SERVER.
/// </summary>
public class Connection {
	
	public delegate void OnFinished(string res);
	
	/// <summary>
	/// The signed-in player's reply to Login: facebook_name, highscore and the per-checkpoint
	/// leaderboards, or an error with its message.
	/// </summary>
	public static IDictionary myScore;
	
	static string Server {
		get { return Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8600/"; }
	}
	
	static WWW Post(string page, params string[] fields){
		WWWForm form = new WWWForm();
		for(int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i+1]);
		return new WWW(Server + page, form);
	}
	
	/// <summary>
	/// Without an answer the callback is not called, so the title goes on without a running text.
	/// </summary>
	public static IEnumerator GetInfo(OnFinished callback){
		WWW www = new WWW(Server + "info");
		yield return www;
		if(www.error == null) callback(www.text);
	}
	
	/// <summary>
	/// The reply is the server's code: "000" accepted, "400" refused; without an answer, the error.
	/// </summary>
	public static IEnumerator SubmitCode(string code1, string code2, OnFinished callback){
		WWW www = Post("code", "code1", code1, "code2", code2);
		yield return www;
		callback(www.error == null ? www.text : www.error);
	}
	
	public static IEnumerator Login(Action<bool> callback){
		WWW www = Post("login", "token", VarBridge.FBToken);
		yield return www;
		if(www.error == null) myScore = JsonReader.Deserialize(www.text) as IDictionary;
		callback(www.error == null);
	}
	
	public static IEnumerator SaveScore(ArrayList scorePerCheckPoint, Action callback){
		string scores = string.Empty;
		for(int i = 0; i < scorePerCheckPoint.Count; i++) scores += (i > 0 ? "," : "") + scorePerCheckPoint[i];
		WWW www = Post("save", "token", VarBridge.FBToken, "scores", scores);
		yield return www;
		callback();
	}
	
	/// <summary>
	/// Checkpoint id from 1, or -1 for the overall board. Without an answer the callback gets an
	/// error.
	/// </summary>
	public static IEnumerator LoadScore(int id, Action<IDictionary, int> callback){
		WWW www = Post("scores", "token", VarBridge.FBToken, "checkpoint", id.ToString());
		yield return www;
		IDictionary res = new Hashtable();
		if(www.error == null) res = JsonReader.Deserialize(www.text) as IDictionary;
		else res["error"] = www.error;
		callback(res, id);
	}
}
