/*
 * Builds client credential strings for three SASL-style mechanisms from a shared base whose
 * WrapWidth, when set away from -1, selects an encoding applied to the result. The plain and
 * bearer builders are one-shot string formatters. The digest builder is stateful: ParseChallenge
 * must see the server's first challenge before BuildCredential is called, and a second challenge
 * supplies the value GetRspAuth returns. All of its encoding and digesting runs through one static
 * encoder instance, guarded by a lock.
 */
using System;

namespace Xmpp
{
  abstract class AuthHeaderBuilder
  {
    /// <summary>
    /// -1 means no encoding; any other value is passed straight through as the encoder mode.
    /// </summary>
    protected internal int WrapWidth = -1;
    public void SetWrapWidth(int a) { WrapWidth = a; }

    public abstract string BuildCredential(string user, string password, string authzid);
  }

  sealed class SaslPlainAuth : AuthHeaderBuilder
  {
    public override string BuildCredential(string user, string password, string authzid)
    {
      // A null authzid concatenates as empty, so authzid null, user "u", password "p" gives
      // "\0u\0p".
      string auth = authzid + '\0' + user + '\0' + password;
      if (-1 != WrapWidth)
      {
        auth = BufferUtil.EncodeText(WrapWidth, auth);
      }
      return auth;
    }
  }

  sealed class OAuthBearerAuth : AuthHeaderBuilder
  {
    public override string BuildCredential(string user, string password, string token)
    {
      // The token gets its "Bearer " prefix only once, so values with or without it give the same
      // result.
      if (!token.StartsWith("Bearer ")) token = "Bearer " + token;
      // Produces user=U, \x01, auth=Bearer T, then two \x01 characters to end the message.
      string auth = String.Concat("user=", user, '\x0001', "auth=", token, '\x0001', '\x0001');
      if (-1 != WrapWidth)
      {
        auth = BufferUtil.EncodeText(1, auth);
      }
      return auth;
    }
  }

  sealed class DigestAuth : AuthHeaderBuilder
  {
    /// <summary>
    /// Counts challenges seen: 1 reads the server parameters, 2 reads rspauth, and any later
    /// challenge only advances the counter.
    /// </summary>
    private int step = 1;
    private string method = "AUTHENTICATE";
    private string digestUri = "";
    private string realm = "";
    private string nonce = "";
    private string opaque = "";
    private string algorithm = "MD5";
    private string qop = "";
    private string cnonce = "";
    private string charset = "utf-8";
    private int nonceCount = 1;

    private string entityHash = "00000000000000000000000000000000";
    private string rspAuth = "";
    private static byte[] separator = { (byte) ':' };
    private static Base64Encoder encoder = null;

    /// <summary>
    /// The lock in Encode and Decode keeps each mode/feed/finish/read call sequence on this shared
    /// instance from interleaving with another thread's.
    /// </summary>
    static DigestAuth() { encoder = new Base64Encoder(null, new Object()); }

    private static string DecodeText(int mode, string data, string textCharset)
    {
      byte[] strB = BufferUtil.ToBytes(data, textCharset);
      return DecodeToText(mode, strB, textCharset);
    }

    private static string DecodeToText(int mode, byte[] data, string textCharset)
    {
      byte[] rB = Decode(mode, data);
      return BufferUtil.ToText(rB, textCharset);
    }

    private static byte[] Decode(int mode, byte[] data)
    {
      lock (encoder)
      {
        encoder.g(mode);
        encoder.k(data);
        encoder.b();
        return encoder.l();
      }
    }

    private static string EncodeToText(int mode, byte[] data, string textCharset)
    {
      byte[] rB = Encode(mode, data);
      return BufferUtil.ToText(rB, textCharset);
    }

    private static byte[] Encode(int mode, byte[] data)
    {
      lock (encoder)
      {
        encoder.g(mode);
        encoder.y(data);
        encoder.f();
        return encoder.S();
      }
    }

    private static byte[] EncodeHex(byte[] data)
    {
      return Encode(8, data);
    }

    private static byte[] Digest(int mode, byte[] data)
    {
      return Encode(mode, data);
    }

    public string GetRspAuth() { return rspAuth; }
    /// <summary>
    /// Setting a client nonce restarts the nonce count, so the next credential sends nc for 1.
    /// </summary>
    public void SetServerNonce(string b) { cnonce = b; nonceCount = 1; }
    public void SetDigestUri(string b) { digestUri = b; }
    public void ParseChallenge(string b)
    {
      // An empty challenge returns before step++, so it does not use up a stage.
      if (0 == b.Length) return;
      if (-1 != WrapWidth)
      {
        b = DecodeText(WrapWidth, b, charset);
      }
      // Parameters are read from the comma-separated list; a missing key's value is then checked
      // only through its length.
      ObjectList parameters = OC.A(b, ',');
      if (step == 1)
      {
        charset = OC.V(parameters, "charset");
        qop = OC.V(parameters, "qop");
        algorithm = OC.V(parameters, "algorithm");
        if (0 == algorithm.Length)
        {
          algorithm = "MD5";
        }
        realm = OC.V(parameters, "realm");
        nonce = OC.V(parameters, "nonce");
        opaque = OC.V(parameters, "opaque");
        if (0 < qop.Length)
        {
          // Keeps the first offered qop that is auth or auth-int, e.g. "auth-conf,auth" becomes
          // "auth"; if neither is offered, qop ends up empty.
          string[] strA = BufferUtil.Split(qop, ",", true, false);
          qop = "";
          for (int i = 0; i < strA.Length; i++)
          {
            if (strA[i].Equals("auth") || strA[i].Equals("auth-int"))
            {
              qop = strA[i];
              break;
            }
          }
        }
        // Derives a client nonce from the challenge fields and the current time in milliseconds,
        // unless the caller already set one prefixed with "*", which marks it as fixed.
        if (0 < qop.Length && !cnonce.StartsWith("*"))
        {
          ByteBuffer buffer = new ByteBuffer();
          buffer.SetCharset(charset);
          buffer.AppendText(qop);
          buffer.AppendText(algorithm);
          buffer.AppendText(realm);
          buffer.AppendText(nonce);
          buffer.AppendText(opaque);
          buffer.AppendNumber(TimeHelper.GetUnixTimeMillis());
          SetServerNonce(EncodeToText(1, Digest(6, buffer.ToArray()), charset));
        }
      }
      else if (step == 2)
      {
        rspAuth = OC.V(parameters, "rspauth");
      }
      step++;
    }

    public override string BuildCredential(string user, string password, string authzid)
    {
      string clientNonce = cnonce;
      // The "*" marker is stripped here, so only the bare nonce goes into the digest and the
      // output.
      if (clientNonce.StartsWith("*"))
      {
        clientNonce = BufferUtil.Substring(clientNonce, 1);
      }
      // Post-increment: the first credential uses count 1, the next 2, until SetServerNonce resets
      // it.
      byte[] count = Encode (8, BufferUtil.IntBytes(nonceCount++));
      // Stays -1 when the algorithm name does not start with MD5; that mode then reaches every
      // Digest call below.
      int mode = -1;
      if (algorithm.ToUpper().StartsWith("MD5"))
      {
        mode = 6;
      }
      ByteBuffer buffer = new ByteBuffer();
      buffer.SetCharset(charset);
      buffer.AppendText(user);
      buffer.Append(separator);
      buffer.AppendText(realm);
      buffer.Append(separator);
      buffer.AppendText(password);
      if (BufferUtil.EqualsIgnoreCase(algorithm, "md5-sess"))
      {
        // For md5-sess, A1 becomes digest(user:realm:password) followed by :nonce:cnonce, and
        // :authzid only when one is given.
        buffer.SetBytes (Digest (mode, buffer.ToArray()));
        buffer.Append(separator);
        buffer.AppendText(nonce);
        buffer.Append(separator);
        buffer.AppendText(clientNonce);

        if (null != authzid && 0 < authzid.Length)
        {
          buffer.Append(separator);
          buffer.AppendText(authzid);
        }
      }
      byte[] a1 = buffer.ToArray();
      buffer.SetText(method);
      buffer.Append(separator);
      buffer.AppendText(digestUri);
      // Only auth-int and auth-conf append the entity hash to A2.
      if (BufferUtil.EqualsIgnoreCase(qop, "auth-int") || BufferUtil.EqualsIgnoreCase(qop, "auth-conf"))
      {
        buffer.Append(separator);
        buffer.AppendText(entityHash);
      }
      byte[] a2 = buffer.ToArray();
      // Response is hex(digest(hex(digest(A1)):nonce:nc:cnonce:qop:hex(digest(A2)))).
      buffer.SetBytes(EncodeHex(Digest(mode, a1)));
      buffer.Append(separator);
      buffer.AppendText(nonce);
      buffer.Append(separator);
      buffer.Append(count);
      buffer.Append(separator);
      buffer.AppendText(clientNonce);
      buffer.Append(separator);
      buffer.AppendText(qop);
      buffer.Append(separator);
      buffer.Append(EncodeHex(Digest(mode, a2)));
      byte[] response = EncodeHex(Digest(mode, buffer.ToArray()));
      buffer.SetText("username=\"" + user + "\"");
      buffer.AppendText(",realm=\"" + realm + "\"");
      buffer.AppendText(",nonce=\"" + nonce + "\"");
      buffer.AppendText(",cnonce=\"" + clientNonce + "\"");
      buffer.AppendText(",nc=").Append(count);

      // The qop and digest-uri fields are left out when empty; charset is always written.
      if (0 < qop.Length)
      {
        buffer.AppendText(",qop=" + qop);
      }
      if (0 < digestUri.Length)
      {
        buffer.AppendText(",digest-uri=\"" + digestUri + "\"");
      }
      buffer.AppendText(",response=").Append(response);
      buffer.AppendText(",charset=" + charset);
      if (-1 != WrapWidth)
      {
        buffer.SetBytes (Encode(WrapWidth, buffer.ToArray()));
      }
      string result = buffer.GetText();
      return result;
    }
  }
}
