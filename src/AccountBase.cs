/*
 * Keeps ad unit ids, a selected account name, a store link and a table of accounts, each pairing a
 * code with a string array, in one ScriptableObject asset. GetAccounts returns the entry whose
 * code matches accountName.
 */
using System.Linq;
using UnityEngine;

public class AccountBase : ScriptableObject
{
    public string unityId;
    public string bannerId;
    public string interId;
    public string accountName = "JalsaZo";
    public string urlAppMarket = "ссылка на аппу";
    /// <summary>
    /// Each entry pairs a code with five strings. In order they are a package pattern, a name form
    /// with plus signs, a tag, a colour word and a document address.
    /// </summary>
    [SerializeField] public Accounts[] accounts =
    {
            new Accounts("JalsaZo", new[]{ "com.jalsazo.*", "JalsaZo", "#jalsazo", "white",
                 "https://docs.example/document/privacy-1/edit" }),
            new Accounts("NorriRel Apps", new[]{ "com.norrirel.*", "NorriRel+Apps", "#norrirelapps","white",
                "https://docs.example/document/privacy-2/edit" }),
            new Accounts("Zaldadex Apps", new[]{ "com.zaldadex.*", "Zaldadex+Apps","#yamiapps","white",
                "https://docs.example/document/privacy-3/edit" }),
            new Accounts("SelteMex", new[]{ "com.seltemex.*", "SelteMex", "#seltemex","black",
                "https://docs.example/document/privacy-4/edit" }),
            new Accounts("BelroDor", new[]{ "com.belrodor.*", "BelroDor", "#belrodor","black",
                "https://docs.example/document/privacy-5/edit" }),
            new Accounts("MeltaniaGames", new[]{ "com.meltania.*", "MeltaniaGames", "#meltaniagames","black",
                "https://docs.example/document/privacy-6/edit" }),
        };
    public Accounts GetAccounts()
    {
        // The list is scanned twice, once by Any and once by FirstOrDefault. With duplicate codes
        // the first match wins. If nothing matches, an error is logged and the first entry is
        // returned, so an empty array throws here.
        if (accounts.Any(x => x.code == accountName))
        {
            return accounts.FirstOrDefault(x => x.code == accountName);
        }
        else
        {
            Debug.LogError("Не заданн аккаунт");
            return accounts[0];
        }
    }
    [System.Serializable]
    public class Accounts
    {
        public string code;
        public string[] value;
        public Accounts(string code, string[] value)
        {
            this.code = code;
            this.value = value;
        }
    }
}
