/*
 * Turns strings into lowercase hex MD5 digests and matches a trimmed, lower-cased key against a
 * local array of codes.
 */
using System;
using System.Windows.Forms;
using FileRecoveryWizard.Registration;
using System.Management;

public class WelteTor{
	public string GetMD5Hash(string input){
		System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
		bs = x.ComputeHash(bs);
		System.Text.StringBuilder s = new System.Text.StringBuilder();
		foreach (byte b in bs)
		{
		    // Two hex digits per byte turn the 16-byte digest into 32 characters.
		    s.Append(b.ToString("x2"));
		}
		string password = s.ToString().ToLower();
		return password;
	}

	//HASH-VERGLEICH MIT CODES-ARRAY
	public bool getHash(string key){
		if (key == null){ return false; }
		key = key.Trim();
		// Trimming first means a whitespace-only key is also rejected.
		if (key == ""){ return false; }
		string[] codes = new string[]{};
		string hash_key = key.ToLower();
		for (int i=0; i < codes.Length; i++){
			if (hash_key == codes[i]){ return true; }
		}
		return false;
	}
}
