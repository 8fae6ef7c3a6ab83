// Stand-in for UnityEngine.WWW: a real HTTP GET on a background task; a coroutine yielding it waits until it is done.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		volatile bool m_done;
		string m_text = "", m_error;

		public WWW(string url) {
			Task.Run(async () => {
				try {
					using (HttpResponseMessage response = await s_client.GetAsync(url)) {
						m_text = await response.Content.ReadAsStringAsync();
						if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				} catch (Exception ex) {
					m_error = ex.Message;
				}
				m_done = true;
			});
		}

		public bool isDone { get { return m_done; } }

		// The body ("" until done).
		public string text { get { return m_done ? m_text : ""; } }

		// null on success; the failure otherwise.
		public string error { get { return m_done ? m_error : null; } }
	}
}
