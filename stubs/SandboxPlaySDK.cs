// Stand-in for the sign-in and leaderboard service SandboxPlaySDK: signs in locally, keeps scores in sbp.txt under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SandboxPlaySDK
{
    public class SBP
    {
        public class Error
        {
            public string title;
        }

        private const int KeptScores = 10;
        private const int ShownScores = 5;

        public static readonly SBP Instance = new SBP();

        private readonly List<int> _scores = new List<int>();
        private string _token;
        private string _loadedPath;

        public string GetAToken
        {
            get
            {
                Load();
                return _token;
            }
        }

        public void Init(bool debug, bool autoLogin)
        {
            Load();
        }

        public bool IsAuthorized()
        {
            Load();
            return _token != null;
        }

        public void Authorize(Action<Error> callback)
        {
            Load();
            if (_token == null)
                _token = "sbp-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Save();
            Debug.Log("[Leaderboard] Signed in");
            callback?.Invoke(null);
        }

        public void Relogin(Action<Error> callback)
        {
            callback?.Invoke(IsAuthorized() ? null : new Error { title = "Not signed in" });
        }

        public void SubmitScore(int score, Action<object, Error> callback)
        {
            Load();
            _scores.Add(score);
            _scores.Sort((a, b) => b.CompareTo(a));
            if (_scores.Count > KeptScores)
                _scores.RemoveRange(KeptScores, _scores.Count - KeptScores);
            Save();
            Debug.Log("[Leaderboard] Score submitted: " + score);
            callback?.Invoke(null, null);
        }

        public void OpenLeaderboard()
        {
            Load();
            var best = _scores.Take(ShownScores).Select((s, i) => (i + 1) + ". " + s);
            Debug.Log("[Leaderboard] Best scores: " + (_scores.Count == 0 ? "none yet" : string.Join(", ", best)));
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "sbp.txt");

        // Line 1 is the token (empty when signed out), line 2 the kept scores, best first.
        private void Load()
        {
            string path = FilePath;
            if (path == _loadedPath)
                return;
            _loadedPath = path;
            _token = null;
            _scores.Clear();
            if (!File.Exists(path))
                return;
            string[] lines = File.ReadAllLines(path);
            if (lines.Length > 0 && lines[0].Length > 0)
                _token = lines[0];
            if (lines.Length > 1)
                _scores.AddRange(lines[1].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
        }

        private void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, new[] { _token ?? "", string.Join(",", _scores) });
        }
    }
}
