// Stand-in for the game's server: SlotArcade.php, the rounds of every game (Dragon Tiger, Baccarat, Monkey, Sun WuKong, slots), drawn at random.
namespace GameServer;

public partial class Server
{
    class GameState
    {
        public readonly List<string> History = new List<string>();
        public int FreeSpins, FreeLines;
        public decimal FreeStake;
    }

    readonly Dictionary<(string, string), GameState> states = new Dictionary<(string, string), GameState>();
    readonly Dictionary<string, decimal> jackpots = new Dictionary<string, decimal>();

    static readonly string[] Symbols = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "Scatter", "Wild" };
    static readonly int[] SymbolWeights = { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 6, 4 };

    GameState State(Player p, string game)
    {
        if (!states.TryGetValue((p.Name, game), out var s)) states[(p.Name, game)] = s = new GameState();
        return s;
    }

    /// <summary>The game is the slotid, or the lobby's gameid when the slotid is absent or the shared slot id "17".</summary>
    object Arcade(Dictionary<string, string> f)
    {
        var b = Block();
        b["requestid"] = Get(f, "requestid");
        string slot = Get(f, "slotid");
        string game = !string.IsNullOrEmpty(slot) && slot != "17" ? slot : Get(f, "gameid") ?? "";
        bool isSlot = game is "3" or "5" or "6" or "9";
        var p = Session(f);
        b["history"] = ""; b["playernewbalance"] = Money(p?.Balance ?? 0); b["result"] = ""; b["winamt"] = "0.00";
        if (game == "1") { b["eagle"] = "0"; b["jackpot"] = "0"; }
        if (isSlot)
        {
            if (!jackpots.ContainsKey(game)) jackpots[game] = 10000m;
            b["displayresult"] = null; b["winrow"] = ""; b["freespin"] = "0"; b["betlines"] = "0"; b["jackpot"] = Money(jackpots[game]);
        }
        if (p == null) { Kick(b); return Wrap("slotArcadeResult", b); }
        if (offline.Contains(game)) { b["die"] = "1"; return Wrap("slotArcadeResult", b); }
        var st = State(p, game);
        switch (game)
        {
            case "2": case "4": TableRound(b, f, p, st); break;
            case "1": MonkeyRound(b, f, p, st); break;
            case "8": WukongRound(b, f, p, st); break;
            case "3": case "5": case "6": case "9": SlotRound(b, f, p, st, game); break;
            default: b["error"] = "Unknown game."; break;
        }
        b["playernewbalance"] = Money(p.Balance);
        return Wrap("slotArcadeResult", b);
    }

    static decimal[] Numbers(string s)
    {
        if (s == null) return null;
        var parts = s.Split('_');
        var r = new decimal[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            if (!decimal.TryParse(parts[i].Replace(',', '.'), System.Globalization.NumberStyles.Float, Inv, out r[i])) return null;
        return r;
    }

    /// <summary>
    /// Reads betamt and payrate, n values each. False for a state request (no stake at all) or a bad bet
    /// (the error is set); true once the stake is taken from the balance.
    /// </summary>
    static bool TakeStake(Dictionary<string, object> b, Dictionary<string, string> f, Player p, int n, out decimal[] bets, out decimal[] rates)
    {
        bets = Numbers(Get(f, "betamt")); rates = Numbers(Get(f, "payrate"));
        if (bets != null && bets.All(x => x == 0)) return false;
        if (bets == null || rates == null || bets.Length != n || rates.Length != n || bets.Any(x => x < 0) || rates.Any(x => x < 0))
            b["error"] = "Invalid bet.";
        else if (bets.Sum() > p.Balance)
            b["error"] = "Insufficient balance.";
        else
        {
            p.Balance -= bets.Sum();
            return true;
        }
        return false;
    }

    /// <summary>Dragon Tiger (tiger, tie, dragon) and Baccarat (player, tie, banker): result 1, 2 or 3; history newest last.</summary>
    void TableRound(Dictionary<string, object> b, Dictionary<string, string> f, Player p, GameState st)
    {
        if (TakeStake(b, f, p, 3, out var bets, out var rates))
        {
            int r = rng.NextDouble() < 0.1 ? 2 : (rng.Next(2) == 0 ? 1 : 3);
            decimal win = Math.Round(bets[r - 1] * (1 + rates[r - 1]), 2);
            p.Balance += win;
            st.History.Add(r.ToString(Inv));
            b["result"] = r.ToString(Inv); b["winamt"] = Money(win);
        }
        b["history"] = string.Join("|", st.History);
    }

    /// <summary>The button of the pair x-y among 1-2, 1-3 … 1-6, 2-3 … 5-6.</summary>
    static int PairIndex(int x, int y)
    {
        int lo = Math.Min(x, y), hi = Math.Max(x, y), idx = 0;
        for (int i = 1; i < lo; i++) idx += 6 - i;
        return idx + hi - lo - 1;
    }

    /// <summary>Monkey race: result "a_b_c", eagle, jackpot; a bonus monkey c pays a-c and b-c too; history newest first, "a_b_rate_jackpot" (three pairs when c is above 0).</summary>
    void MonkeyRound(Dictionary<string, object> b, Dictionary<string, string> f, Player p, GameState st)
    {
        if (TakeStake(b, f, p, 15, out var bets, out var rates))
        {
            int a = rng.Next(1, 7), s, c = 0, eagle = 0;
            do s = rng.Next(1, 7); while (s == a);
            if (rng.NextDouble() < 0.15) do c = rng.Next(1, 7); while (c == a || c == s);
            if (rng.NextDouble() < 0.3) do eagle = rng.Next(1, 7); while (eagle == a || eagle == s || eagle == c);
            int jackpot = rng.NextDouble() < 0.05 ? rng.Next(5, 51) * 10 : 0;
            decimal Pays(int x, int y) => Math.Round(bets[PairIndex(x, y)] * rates[PairIndex(x, y)], 2);
            decimal win = Pays(a, s) + (c > 0 ? Pays(a, c) + Pays(s, c) : 0) + jackpot;
            p.Balance += win;
            string Entry(int x, int y) => x + "_" + y + "_" + rates[PairIndex(x, y)].ToString("0.##", Inv) + "_" + jackpot;
            st.History.Insert(0, c > 0 ? Entry(a, s) + "," + Entry(a, c) + "," + Entry(s, c) : Entry(a, s));
            b["result"] = a + "_" + s + "_" + c; b["eagle"] = eagle.ToString(Inv);
            b["jackpot"] = jackpot.ToString(Inv); b["winamt"] = Money(win);
        }
        b["history"] = string.Join("|", st.History);
    }

    /// <summary>Sun WuKong: result "s#c#p" (symbol 0-3, colour 0-2, banker/tie/player 0-2); history newest first.</summary>
    void WukongRound(Dictionary<string, object> b, Dictionary<string, string> f, Player p, GameState st)
    {
        if (TakeStake(b, f, p, 15, out var bets, out var rates))
        {
            int s = rng.Next(4), c = rng.Next(3), pbt = rng.Next(3);
            decimal win = Math.Round(bets[s * 3 + c] * rates[s * 3 + c] + bets[12 + pbt] * rates[12 + pbt], 2);
            p.Balance += win;
            string r = s + "#" + c + "#" + pbt;
            st.History.Insert(0, r);
            b["result"] = r; b["winamt"] = Money(win);
        }
        b["history"] = string.Join("|", st.History);
    }

    /// <summary>The clients' MinIconToWin: E, C and A pay from 2 on a line, the other symbols and Scatter from 3.</summary>
    static int MinIconToWin(string s) => s is "E" or "C" or "A" ? 2 : 3;

    /// <summary>
    /// Slots: betlines 0 (or a bet of 0 outside free spins) asks for the state. isfreegame 1 plays a free spin
    /// on the lines and stake of the round that won it.
    /// </summary>
    void SlotRound(Dictionary<string, object> b, Dictionary<string, string> f, Player p, GameState st, string game)
    {
        int.TryParse(Get(f, "betlines"), System.Globalization.NumberStyles.Integer, Inv, out int lines);
        decimal amount = Numbers(Get(f, "betamt"))?.FirstOrDefault() ?? 0;
        bool free = Get(f, "isfreegame") == "1";
        b["freespin"] = st.FreeSpins.ToString(Inv);
        b["betlines"] = st.FreeSpins > 0 ? st.FreeLines.ToString(Inv) : "0";
        if (lines <= 0 || (!free && amount <= 0)) return;
        decimal perLine;
        if (free)
        {
            if (st.FreeSpins <= 0) { b["error"] = "No free spins left."; return; }
            st.FreeSpins--;
            lines = st.FreeLines; perLine = st.FreeStake;
        }
        else
        {
            if (lines > paylines.Length) { b["error"] = "Invalid bet."; return; }
            if (amount > p.Balance) { b["error"] = "Insufficient balance."; return; }
            p.Balance -= amount;
            perLine = amount / lines;
            jackpots[game] += amount / 100;
        }
        var grid = new string[15];
        int total = SymbolWeights.Sum();
        for (int i = 0; i < grid.Length; i++)
        {
            int k = rng.Next(total), s = 0;
            while (k >= SymbolWeights[s]) k -= SymbolWeights[s++];
            grid[i] = Symbols[s];
        }
        var winRows = new List<string>();
        decimal win = 0;
        for (int l = 0; l < lines; l++)
        {
            // Row p of reel j is grid[j + 5 * (2 - p)]: the clients reverse each reel's rows.
            var line = Enumerable.Range(0, 5).Select(j => grid[j + 5 * (2 - paylines[l][j])]).ToArray();
            int wilds = line.Count(x => x == "Wild");
            int best = wilds == 5 ? 5 : line.Where(x => x != "Wild").Distinct()
                .Select(x => { int n = line.Count(y => y == x) + wilds; return n >= MinIconToWin(x) ? n : 0; }).Max();
            if (best > 0) { winRows.Add((l + 1).ToString(Inv)); win += perLine * best; }
        }
        if (grid.Count(x => x == "Scatter") >= 3)
        {
            if (st.FreeSpins == 0) { st.FreeLines = lines; st.FreeStake = perLine; }
            st.FreeSpins += 5;
        }
        win = Math.Round(win, 2);
        p.Balance += win;
        b["displayresult"] = string.Join(",", grid);
        b["winrow"] = string.Join(",", winRows);
        b["winamt"] = Money(win);
        b["freespin"] = st.FreeSpins.ToString(Inv);
        b["betlines"] = (st.FreeSpins > 0 ? st.FreeLines : lines).ToString(Inv);
        b["jackpot"] = Money(jackpots[game]);
    }
}
