/*
 * Collects redaction keys and marker rules and applies them to a text in turn. RedactWithKeys
 * picks one RuleKind from the content type, then masks the text for each stored key, then for each
 * extra key, then with each marker rule. Each step works on the output of the step before. Rules
 * for a kind and key pair are built once and kept in ruleCache under the key from
 * RedactionRule.BuildCacheKey.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataProvider
{
  internal class RedactionRules
  {
    public static string[] AccessTokenNames = new string[]{"access_token", "refresh_token"};
    public static string[] AuthHeaderNames = new string[]{"oauth_token", "Authorization"};
    public static string[] ExtraSecretNames = new string[]{"OAuthRefreshToken", "OAuthAccessToken", "OAuthVerifier", "PKCEVerifier"};
    private ConnectionProperties<string, RedactionRule> ruleCache = new ConnectionProperties<string, RedactionRule>();
    private RecordList2<string> keys = new RecordList2<string>();
    private RecordList2<RedactionRule> customRules = new RecordList2<RedactionRule>();

    public void AddKeyIfAbsent(string key)
    {
      // Duplicates are skipped, so a stored key is applied only once per call.
      bool present = keys.Contains(key);
      if (present)
      {
        return;
      }
      keys.Add(key);
    }

    public void AddKeys(RecordList2<string> newKeys)
    {
      int index = 0;
      while (index < newKeys.Length())
      {
        AddKeyIfAbsent(newKeys.GetAt(index));
        index++;
      }
    }

    public void AddRule(string startMarker, string endMarker)
    {
      customRules.Add(new RedactionRule(startMarker, endMarker));
    }

    private RedactionRule GetRule(RuleKind kind, string key)
    {
      string cacheKey = RedactionRule.BuildCacheKey(kind, key);
      RedactionRule created, result;
      // A rule is created and passed to ruleCache.I only when its cache key is absent. Later
      // requests read the stored rule through ruleCache.j, so each kind and key pair builds its
      // pattern text once.
      bool cached = ruleCache.ContainsKey(cacheKey);
      if (!cached)
      {
        created = new RedactionRule(kind, key);
        ruleCache.I(cacheKey, created);
        result = created;
      }
      else 
      {
        result = ruleCache.j(cacheKey);
      }

      return result;
    }

    public string Redact(string text, string contentType)
    {
      string result = RedactWithKeys(text, contentType, null);
      return result;
    }

    public string RedactWithKeys(string text, string contentType, string[] extraKeys)
    {
      contentType = StringUtil.vS(contentType);
      // The header rules are used when StringUtil.vO returns true for the content type, or when
      // the type matches none of the checks below.
      RuleKind kind = RuleKind.header;
      int index;
      string key;
      RedactionRule rule;
      string result;
      // The checks run in this order: key_value, parameter, json or javascript, then xml. The
      // first hit wins, so a content type naming both json and xml uses the JSON rule.
      bool flag = StringUtil.vO(contentType);
      if (!flag)
      {
        flag = !StringSlicer.I(contentType, "key_value");
        if (!flag)
        {
          kind = RuleKind.keyvalue;
        }
        else
        {
          flag = !StringSlicer.I(contentType, "parameter");
          if (!flag)
          {
            kind = RuleKind.parameter;
          }
          else
          {
            flag = !contentType.Contains("json") && !contentType.Contains("javascript");
            if (!flag)
            {
              kind = RuleKind.jp;
            }
            else
            {
              flag = !contentType.Contains("xml");
              if (!flag)
              {
                kind = RuleKind.xpath;
              }
            }
          }
        }
      }

      index = 0;
      while (index < keys.Length())
      {
        key = keys.GetAt(index);
        rule = GetRule(kind, key);
        text = rule.Mask(text);
        index++;
      }

      // extraKeys may be null. Extra keys apply to this call only and are never added to keys.
      flag = (extraKeys != null);
      if (flag)
      {
        index = 0;
        while (index < extraKeys.Length)
        {
          key = extraKeys[index];
          rule = GetRule(kind, key);
          text = rule.Mask(text);
          index++;
        }
      }

      // Marker rules run last and do not depend on the content type.
      index = 0;
      while (index < customRules.Length())
      {
        text = customRules.GetAt(index).Mask(text);
        index++;
      }

      result = text;
      return result;
    }
  }
}
