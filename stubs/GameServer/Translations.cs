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
			["You don't have enough diamonds."] = new[] { "Berlian kamu tidak cukup.", "เพชรของคุณไม่พอ", "다이아몬드가 부족합니다." },
			["You don't have enough coins."] = new[] { "Koin kamu tidak cukup.", "เหรียญของคุณไม่พอ", "코인이 부족합니다." },
			["This item is not for sale."] = new[] { "Barang ini tidak dijual.", "ไอเท็มนี้ไม่ได้วางขาย", "판매하지 않는 아이템입니다." },
			["You can only send gifts to your friends."] = new[] { "Kamu hanya bisa mengirim hadiah ke teman.", "คุณส่งของขวัญได้เฉพาะเพื่อนเท่านั้น", "친구에게만 선물을 보낼 수 있습니다." },
			["This purchase could not be completed."] = new[] { "Pembelian ini tidak dapat diselesaikan.", "ไม่สามารถดำเนินการซื้อนี้ให้เสร็จสิ้นได้", "구매를 완료할 수 없습니다." },
			["You don't own this property."] = new[] { "Kamu tidak memiliki properti ini.", "คุณไม่ได้เป็นเจ้าของทรัพย์สินนี้", "이 재산을 가지고 있지 않습니다." },
			["Free coins are only for players with fewer than 10,000 coins."] = new[] { "Koin gratis hanya untuk pemain dengan kurang dari 10.000 koin.", "เหรียญฟรีสำหรับผู้เล่นที่มีน้อยกว่า 10,000 เหรียญเท่านั้น", "무료 코인은 코인이 10,000개 미만인 플레이어만 받을 수 있습니다." },
			["You have taken today's free coins. Come back tomorrow."] = new[] { "Kamu sudah mengambil koin gratis hari ini. Kembali lagi besok.", "คุณรับเหรียญฟรีของวันนี้แล้ว กลับมาใหม่พรุ่งนี้", "오늘의 무료 코인을 이미 받았습니다. 내일 다시 오세요." },
			["This ID is already taken."] = new[] { "ID ini sudah dipakai.", "ID นี้มีผู้ใช้แล้ว", "이미 사용 중인 ID입니다." },
			["This nickname is already taken."] = new[] { "Nama panggilan ini sudah dipakai.", "ชื่อเล่นนี้มีผู้ใช้แล้ว", "이미 사용 중인 닉네임입니다." },
			["You need 100,000 coins to change your nickname."] = new[] { "Kamu butuh 100.000 koin untuk mengganti nama panggilan.", "คุณต้องมี 100,000 เหรียญเพื่อเปลี่ยนชื่อเล่น", "닉네임을 바꾸려면 코인 100,000개가 필요합니다." },
			["Your introduction can have at most 75 characters."] = new[] { "Perkenalanmu paling banyak 75 karakter.", "คำแนะนำตัวมีได้ไม่เกิน 75 ตัวอักษร", "자기소개는 최대 75자까지 쓸 수 있습니다." },
			["This is already your nickname."] = new[] { "Ini sudah nama panggilanmu.", "นี่เป็นชื่อเล่นของคุณอยู่แล้ว", "이미 현재 닉네임입니다." },
			["Your nickname needs 6 to 16 characters."] = new[] { "Nama panggilan harus 6 sampai 16 karakter.", "ชื่อเล่นต้องมี 6 ถึง 16 ตัวอักษร", "닉네임은 6~16자여야 합니다." },
			["You don't have this girl."] = new[] { "Kamu tidak memiliki gadis ini.", "คุณไม่มีสาวคนนี้", "이 걸을 가지고 있지 않습니다." },
			["The message was not found."] = new[] { "Pesan tidak ditemukan.", "ไม่พบข้อความ", "메시지를 찾을 수 없습니다." },
			["The player was not found."] = new[] { "Pemain tidak ditemukan.", "ไม่พบผู้เล่น", "플레이어를 찾을 수 없습니다." },
			["This referral code is not valid."] = new[] { "Kode referal ini tidak valid.", "รหัสแนะนำนี้ไม่ถูกต้อง", "유효하지 않은 추천 코드입니다." },
			["You have already entered a referral code."] = new[] { "Kamu sudah memasukkan kode referal.", "คุณใส่รหัสแนะนำไปแล้ว", "이미 추천 코드를 입력했습니다." },
			["You have no daily spins left. Come back tomorrow."] = new[] { "Putaran harianmu sudah habis. Kembali lagi besok.", "คุณใช้สิทธิ์หมุนวงล้อวันนี้หมดแล้ว กลับมาใหม่พรุ่งนี้", "오늘의 스핀을 모두 사용했습니다. 내일 다시 오세요." },
			["You are still in a game. Go back to your room?"] = new[] { "Kamu masih dalam permainan. Kembali ke ruanganmu?", "คุณยังอยู่ในเกม กลับไปที่ห้องของคุณไหม", "아직 게임 중입니다. 방으로 돌아가시겠습니까?" },
			["You are still in a game in another room."] = new[] { "Kamu masih dalam permainan di ruangan lain.", "คุณยังเล่นอยู่ในอีกห้องหนึ่ง", "다른 방에서 아직 게임 중입니다." },
			["This room is closed."] = new[] { "Ruangan ini sudah ditutup.", "ห้องนี้ปิดแล้ว", "닫힌 방입니다." },
			["This room is full."] = new[] { "Ruangan ini penuh.", "ห้องนี้เต็มแล้ว", "방이 가득 찼습니다." },
			["You need a VIP girl to enter VIP rooms."] = new[] { "Kamu butuh gadis VIP untuk masuk ruangan VIP.", "คุณต้องมีสาว VIP เพื่อเข้าห้อง VIP", "VIP 방에 들어가려면 VIP 걸이 필요합니다." },
			["You don't have enough coins for this room."] = new[] { "Koin kamu tidak cukup untuk ruangan ini.", "เหรียญของคุณไม่พอสำหรับห้องนี้", "이 방에 들어가기에는 코인이 부족합니다." },
			["You can send at most 30% of your coins."] = new[] { "Kamu hanya bisa mengirim paling banyak 30% koinmu.", "คุณส่งได้ไม่เกิน 30% ของเหรียญที่มี", "보유 코인의 최대 30%까지만 보낼 수 있습니다." },
			["This decoration cannot be given here."] = new[] { "Dekorasi ini tidak bisa diberikan di sini.", "ให้ของตกแต่งนี้ที่นี่ไม่ได้", "이 장식은 여기서 줄 수 없습니다." },
			["This player is not online any more."] = new[] { "Pemain ini sudah tidak online.", "ผู้เล่นคนนี้ไม่ได้ออนไลน์แล้ว", "이 플레이어는 더 이상 접속해 있지 않습니다." },
			["Sign up to play the tournament."] = new[] { "Daftar untuk bermain turnamen.", "สมัครสมาชิกเพื่อเล่นทัวร์นาเมนต์", "토너먼트에 참가하려면 가입하세요." },
			["This round of the tournament is not open to you."] = new[] { "Babak turnamen ini belum terbuka untukmu.", "รอบนี้ของทัวร์นาเมนต์ยังไม่เปิดให้คุณ", "이 토너먼트 라운드는 아직 참가할 수 없습니다." },
			["You don't have enough coins to enter the tournament."] = new[] { "Koin kamu tidak cukup untuk ikut turnamen.", "เหรียญของคุณไม่พอสำหรับเข้าร่วมทัวร์นาเมนต์", "토너먼트에 참가하기에는 코인이 부족합니다." },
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
