// Stand-in for the game's web API, the report upload: `POST api/student_report` takes a multipart
// form with API_KEY, teacher_uid, first_name, last_name, report_page and the PDF as "report". For a
// known teacher code it keeps the PDF as <n>.pdf in ReportsPath (the setting GAME_REPORTS_PATH,
// else "reports" in the working folder), adds the line "<n>.pdf CODE First Last Page" to
// received.txt there and answers 200; else 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

public partial class ServerStandIn
{
	public string ReportsPath = Environment.GetEnvironmentVariable("GAME_REPORTS_PATH") ?? "reports";

	partial void AddRoutes()
	{
		Map("POST", "/api/student_report", StudentReport);
	}

	void StudentReport(HttpListenerContext context, string rest)
	{
		Dictionary<string, byte[]> form = ReadForm(context.Request);
		if (!form.ContainsKey("report") || !form.ContainsKey("teacher_uid") || !m_teacherCodes.Contains(Encoding.UTF8.GetString(form["teacher_uid"])))
		{
			Reply(context, 404);
			return;
		}
		Directory.CreateDirectory(ReportsPath);
		string file = (Directory.GetFiles(ReportsPath, "*.pdf").Length + 1) + ".pdf";
		File.WriteAllBytes(Path.Combine(ReportsPath, file), form["report"]);
		string line = file;
		foreach (string field in new[] { "teacher_uid", "first_name", "last_name", "report_page" })
			line += " " + (form.ContainsKey(field) ? Encoding.UTF8.GetString(form[field]) : "");
		File.AppendAllText(Path.Combine(ReportsPath, "received.txt"), line + "\n");
		Reply(context, 200);
	}

	// The parts of a multipart form by name. Latin-1 maps each byte to one char, so the parts can
	// be cut as text and turned back into their bytes.
	static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
	{
		Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
		Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
		if (!boundary.Success)
			return form;
		MemoryStream body = new MemoryStream();
		request.InputStream.CopyTo(body);
		foreach (string part in Encoding.Latin1.GetString(body.ToArray()).Split("--" + boundary.Groups[1].Value))
		{
			int split = part.IndexOf("\r\n\r\n");
			Match name = Regex.Match(split < 0 ? "" : part.Substring(0, split), "[;\\s]name=\"?([^\";\r\n]+)");
			if (name.Success && part.EndsWith("\r\n"))
				form[name.Groups[1].Value] = Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
		}
		return form;
	}
}
