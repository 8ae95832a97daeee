// Part of the game-server stand-in: the texts it sends in the client's four languages, in the order of the
// client's Languages enum: EN, ID, TH, KR.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	static class Translations
	{
		/// <summary>The ID, TH and KR wording of each English text the server sends; a new text gets its line here.</summary>
		static readonly Dictionary<string, string[]> byEnglish = new Dictionary<string, string[]>
		{
			["The request could not be read."] = new[] { "Permintaan tidak dapat dibaca.", "ไม่สามารถอ่านคำขอได้", "요청을 읽을 수 없습니다." },
			["Your session has ended. Please start the game again."] = new[] { "Sesi kamu telah berakhir. Silakan mulai ulang game.", "เซสชันของคุณสิ้นสุดแล้ว กรุณาเริ่มเกมใหม่", "세션이 종료되었습니다. 게임을 다시 시작해 주세요." },
			["The ID or password is not correct."] = new[] { "ID atau kata sandi salah.", "ID หรือรหัสผ่านไม่ถูกต้อง", "ID 또는 비밀번호가 올바르지 않습니다." },
		};

		/// <summary>[EN, ID, TH, KR]: "EN|ID|TH|KR" gives its four parts (a maintenance text typed on the command line);
		/// an English text listed above, its translations; any other text is the same in every language.</summary>
		public static JArray Of(string text)
		{
			string[] t = text.Split('|');
			if (t.Length == 4)
				return new JArray(t);
			return byEnglish.TryGetValue(text, out t) ? new JArray(text, t[0], t[1], t[2]) : new JArray(text, text, text, text);
		}
	}
}
