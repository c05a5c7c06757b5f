// Stand-in for the contest's web service: POST /api/concorso/giocata and /api/concorso/riscossione,
// with the state held in memory. Loopback only (default http://127.0.0.1:5080).
// Settings (command line --Key=value, or environment Key / CONTEST_Key):
//   WinEvery (default 2): every N-th recorded play overall wins a prize.
//   MaxPlaysPerDevice (default 5): recorded plays allowed per device (idu).
//   ValidityDays (default 30): days a prize can be collected; negative gives an expiry in the past.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;

namespace ContestServer
{
	public static class Program
	{
		private const string DefaultUrls = "http://127.0.0.1:5080";

		public static int Main(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args });
			// CONTEST_-prefixed variables, then the command line again so it keeps the last word.
			builder.Configuration.AddEnvironmentVariables("CONTEST_");
			builder.Configuration.AddCommandLine(args);

			string urls = builder.Configuration["urls"];
			if (string.IsNullOrWhiteSpace(urls))
			{
				urls = DefaultUrls;
			}
			foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				if (!IsLoopback(url))
				{
					Console.Error.WriteLine("Refusing to listen on " + url + ": only loopback addresses are allowed.");
					return 2;
				}
			}
			builder.WebHost.UseUrls(urls);

			ContestState state = new ContestState(
				builder.Configuration.GetValue("WinEvery", 2),
				builder.Configuration.GetValue("MaxPlaysPerDevice", 5),
				builder.Configuration.GetValue("ValidityDays", 30.0));

			WebApplication app = builder.Build();
			app.MapPost("/api/concorso/giocata", async (HttpRequest request) => state.Play(await ReadFormAsync(request))).DisableAntiforgery();
			app.MapPost("/api/concorso/riscossione", async (HttpRequest request) => state.Collect(await ReadFormAsync(request))).DisableAntiforgery();
			Console.WriteLine("Contest stand-in on " + urls + " (WinEvery=" + state.WinEvery + ", MaxPlaysPerDevice="
				+ state.MaxPlaysPerDevice + ", ValidityDays=" + state.ValidityDays.ToString(CultureInfo.InvariantCulture) + ")");
			app.Run();
			return 0;
		}

		private static bool IsLoopback(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
			{
				return false;
			}
			if (uri.Host == "localhost")
			{
				return true;
			}
			return IPAddress.TryParse(uri.Host, out IPAddress address) && IPAddress.IsLoopback(address);
		}

		// A body that is not a readable form counts as an empty form (so: no file, no fields).
		private static async Task<IFormCollection> ReadFormAsync(HttpRequest request)
		{
			if (!request.HasFormContentType)
			{
				return FormCollection.Empty;
			}
			try
			{
				return await request.ReadFormAsync();
			}
			catch (Exception e) when (e is InvalidOperationException || e is System.IO.InvalidDataException || e is BadHttpRequestException)
			{
				return FormCollection.Empty;
			}
		}
	}

	public sealed class ContestState
	{
		private const int CentreCount = 8;
		private const string DateFormat = "dd/MM/yyyy HH:mm:ss";
		private const string CodeAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions();

		private readonly object _lock = new object();
		private readonly Dictionary<string, int> _playsByDevice = new Dictionary<string, int>();
		private readonly Dictionary<int, Prize> _prizes = new Dictionary<int, Prize>();
		private readonly HashSet<string> _codes = new HashSet<string>();
		private int _totalPlays;
		private int _lastPrizeId;

		public ContestState(int winEvery, int maxPlaysPerDevice, double validityDays)
		{
			WinEvery = Math.Max(1, winEvery);
			MaxPlaysPerDevice = Math.Max(0, maxPlaysPerDevice);
			ValidityDays = validityDays;
		}

		public int WinEvery { get; }
		public int MaxPlaysPerDevice { get; }
		public double ValidityDays { get; }

		public IResult Play(IFormCollection form)
		{
			IFormFile file = form.Files.GetFile("file");
			if (file == null || file.Length == 0)
			{
				return Failed("ERRORE_UPLOAD_FILE");
			}
			string idu = Field(form, "idu");
			bool centreOk = int.TryParse(Field(form, "idPuntoVendita"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int centre)
				&& centre >= 1 && centre <= CentreCount;
			if (Field(form, "nome") == null || Field(form, "cognome") == null || Field(form, "email") == null || idu == null || !centreOk)
			{
				return Failed("ERRORE_GIOCATA");
			}
			lock (_lock)
			{
				_playsByDevice.TryGetValue(idu, out int devicePlays);
				if (devicePlays >= MaxPlaysPerDevice)
				{
					return Failed("NUMERO_MASSIMO_GIOCATE_RAGGIUNTO");
				}
				_playsByDevice[idu] = devicePlays + 1;
				_totalPlays++;
				if (_totalPlays % WinEvery != 0)
				{
					return Failed("GIOCATA_NON_VINCENTE");
				}
				DateTime now = DateTime.Now;
				Prize prize = new Prize(++_lastPrizeId, centre, NewCode(), idu, now, now.AddDays(ValidityDays));
				_prizes[prize.Id] = prize;
				return Json(new Dictionary<string, object> { ["status"] = "SUCCESS", ["premio"] = ToJson(prize) });
			}
		}

		public IResult Collect(IFormCollection form)
		{
			string idu = Field(form, "idu");
			int.TryParse(Field(form, "idPremio"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int prizeId);
			lock (_lock)
			{
				if (!_prizes.TryGetValue(prizeId, out Prize prize))
				{
					return Failed("PREMIO_NON_TROVATO");
				}
				if (idu != prize.Device)
				{
					return Failed("PREMIO_NON_ASSEGNATO");
				}
				if (prize.CollectedAt.HasValue)
				{
					return Failed("PREMIO_GIA_RISCOSSO");
				}
				DateTime now = DateTime.Now;
				if (now > prize.ExpiresAt)
				{
					return Failed("RISCOSSIONE_SCADUTA");
				}
				prize.CollectedAt = now;
				return Json(new Dictionary<string, object> { ["status"] = "SUCCESS" });
			}
		}

		// Caller holds _lock.
		private string NewCode()
		{
			char[] chars = new char[8];
			string code;
			do
			{
				for (int i = 0; i < chars.Length; i++)
				{
					chars[i] = CodeAlphabet[Random.Shared.Next(CodeAlphabet.Length)];
				}
				code = new string(chars);
			}
			while (!_codes.Add(code));
			return code;
		}

		private static Dictionary<string, object> ToJson(Prize prize)
		{
			return new Dictionary<string, object>
			{
				["id"] = prize.Id,
				["id_punto_vendita"] = prize.Centre,
				["codice"] = prize.Code,
				["data_vittoria"] = prize.WonAt.ToString(DateFormat, CultureInfo.InvariantCulture),
				["data_scadenza"] = prize.ExpiresAt.ToString(DateFormat, CultureInfo.InvariantCulture),
				["data_riscossione"] = prize.CollectedAt?.ToString(DateFormat, CultureInfo.InvariantCulture),
			};
		}

		// Trimmed value of a form field, or null when missing or blank.
		private static string Field(IFormCollection form, string name)
		{
			StringValues values = form[name];
			string value = values.Count > 0 ? values[0] : null;
			return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
		}

		private static IResult Failed(string message)
		{
			return Json(new Dictionary<string, object> { ["status"] = "FAILED", ["validation_messages"] = new[] { message } });
		}

		private static IResult Json(object body)
		{
			return Results.Json(body, _jsonOptions, "application/json");
		}

		private sealed class Prize
		{
			public Prize(int id, int centre, string code, string device, DateTime wonAt, DateTime expiresAt)
			{
				Id = id;
				Centre = centre;
				Code = code;
				Device = device;
				WonAt = wonAt;
				ExpiresAt = expiresAt;
			}

			public int Id { get; }
			public int Centre { get; }
			public string Code { get; }
			public string Device { get; }
			public DateTime WonAt { get; }
			public DateTime ExpiresAt { get; }
			public DateTime? CollectedAt { get; set; }
		}
	}
}
