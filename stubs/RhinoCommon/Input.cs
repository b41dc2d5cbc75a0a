// Plain stand-in for the Rhino host API: the command-line getters; each answer is read from the running macro or the input (RhinoApp.ReadAnswer).
using System.Globalization;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult { NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, Color = 5, Undo = 6, Miss = 7, Point = 8, Point2d = 9, Line2d = 10, Rectangle2d = 11, Object = 12, String = 13, CustomMessage = 14, Timeout = 15, Circle = 16, Plane = 17, Cylinder = 18, Sphere = 19, Angle = 20, Distance = 21, Direction = 22, Frame = 23, ExitRhino = 0x0FFFFFFF }
}

namespace Rhino.Input.Custom
{
    public class CommandLineOption
    {
        internal CommandLineOption(int index, string englishName) { Index = index; EnglishName = englishName; }
        public int Index { get; }
        public string EnglishName { get; }
    }

    public abstract class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> _options = new List<CommandLineOption>();
        string _prompt = string.Empty;
        bool _acceptNothing;
        GetResult _result = GetResult.NoResult;
        CommandLineOption _option;

        public void SetCommandPrompt(string prompt) => _prompt = prompt ?? string.Empty;

        /// <summary>Adds a command-line option; indexes start at 1.</summary>
        public int AddOption(string englishOption)
        {
            var opt = new CommandLineOption(_options.Count + 1, englishOption);
            _options.Add(opt);
            return opt.Index;
        }

        public void AcceptNothing(bool enable) => _acceptNothing = enable;

        public CommandLineOption Option() => _result == GetResult.Option ? _option : null;


        /// <summary>Records the result of a get answered without a prompt (e.g. from the pre-selection).</summary>
        protected GetResult SetResult(GetResult result) => _result = result;

        public Result CommandResult() => _result switch
        {
            GetResult.Cancel or GetResult.NoResult => Commands.Result.Cancel,
            GetResult.Nothing => Commands.Result.Nothing,
            _ => Commands.Result.Success
        };

        /// <summary>
        /// Dispose has an empty body here; RhinoCommon's Dispose releases the getter's native
        /// counterpart.
        /// </summary>
        public void Dispose() { }

        /// <summary>What the prompt shows after its text (the default value), or null.</summary>
        protected virtual string DefaultText => null;

        /// <summary>Enter with no answer: the default value where one is set, else Nothing or Cancel.</summary>
        protected virtual GetResult OnEnter() => _acceptNothing ? GetResult.Nothing : GetResult.Cancel;

        /// <summary>Reads the typed answer; null when it doesn't fit and the prompt must be asked again.</summary>
        protected abstract GetResult? Parse(string answer);

        protected static bool TryNumber(string s, out double value) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        protected GetResult Ask()
        {
            string prompt = _prompt;
            if (DefaultText != null) prompt += $" <{DefaultText}>";
            if (_options.Count > 0) prompt += " ( " + string.Join(" ", _options.Select(o => o.EnglishName)) + " )";
            while (true)
            {
                string answer = RhinoApp.ReadAnswer(prompt + ":");
                GetResult? r = Interpret(answer);
                if (r.HasValue) return _result = r.Value;
                RhinoApp.WriteLine($"Không hiểu \"{answer}\".");
            }
        }

        GetResult? Interpret(string answer)
        {
            _option = null;
            if (answer == null) return GetResult.Cancel;
            answer = answer.Trim();
            if (answer.Equals("Escape", StringComparison.OrdinalIgnoreCase) || answer.Equals("_Escape", StringComparison.OrdinalIgnoreCase))
                return GetResult.Cancel;
            if (answer.Length == 0 || answer.Equals("_Enter", StringComparison.OrdinalIgnoreCase)) return OnEnter();
            string word = answer.TrimStart('_', '-');
            _option = _options.FirstOrDefault(o => string.Equals(o.EnglishName, word, StringComparison.OrdinalIgnoreCase));
            if (_option != null) return GetResult.Option;
            return Parse(answer);
        }
    }

    public class GetPoint : GetBaseClass
    {
        Point3d _point = Point3d.Unset;

        public GetResult Get() => Ask();
        public Point3d Point() => _point;
        /// <summary>
        /// Both bodies are empty in this stub, so no rubber-band line is drawn and the base point
        /// is not kept; RhinoCommon uses them for dynamic drawing and the distance readout while
        /// the point is picked.
        /// </summary>
        public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { }
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { }

        protected override GetResult? Parse(string answer)
        {
            var parts = answer.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return null;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!TryNumber(parts[i].Trim(), out v[i])) return null;
            _point = new Point3d(v[0], v[1], v[2]);
            return GetResult.Point;
        }
    }

    /// <summary>A typed number that Enter takes from its default where one is set (GetNumber, GetInteger).</summary>
    public abstract class GetNumberBase<T> : GetBaseClass where T : struct
    {
        protected T _number;
        T? _default;

        public GetResult Get() => Ask();

        protected void SetDefault(T value) { _default = value; _number = value; }

        protected override string DefaultText => (_default as IFormattable)?.ToString(null, CultureInfo.InvariantCulture);

        protected override GetResult OnEnter()
        {
            if (_default == null) return base.OnEnter();
            _number = _default.Value;
            return GetResult.Number;
        }
    }

    public class GetNumber : GetNumberBase<double>
    {
        double? _lower;
        bool _strictLower;

        public GetNumber() { _number = RhinoMath.UnsetValue; }

        public double Number() => _number;
        public void SetDefaultNumber(double defaultNumber) => SetDefault(defaultNumber);
        public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan) { _lower = lowerLimit; _strictLower = strictlyGreaterThan; }

        protected override GetResult? Parse(string answer)
        {
            if (!TryNumber(answer, out double v)) return null;
            if (_lower.HasValue && (v < _lower || (_strictLower && v == _lower))) return null;
            _number = v;
            return GetResult.Number;
        }
    }

    public class GetInteger : GetNumberBase<int>
    {
        int? _lower, _upper;
        bool _strictLower, _strictUpper;

        public int Number() => _number;
        public void SetDefaultInteger(int defaultValue) => SetDefault(defaultValue);
        public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) { _lower = lowerLimit; _strictLower = strictlyGreaterThan; }
        public void SetUpperLimit(int upperLimit, bool strictlyLessThan) { _upper = upperLimit; _strictUpper = strictlyLessThan; }

        protected override GetResult? Parse(string answer)
        {
            if (!int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) return null;
            if (_lower.HasValue && (v < _lower || (_strictLower && v == _lower))) return null;
            if (_upper.HasValue && (v > _upper || (_strictUpper && v == _upper))) return null;
            _number = v;
            return GetResult.Number;
        }
    }

    public class GetString : GetBaseClass
    {
        string _string = string.Empty;
        string _default;

        public GetResult Get() => Ask();
        public string StringResult() => _string;
        public void SetDefaultString(string defaultValue) { _default = defaultValue; _string = defaultValue; }

        protected override string DefaultText => _default;

        protected override GetResult OnEnter()
        {
            if (_default == null) return base.OnEnter();
            _string = _default;
            return GetResult.String;
        }

        protected override GetResult? Parse(string answer)
        {
            _string = answer;
            return GetResult.String;
        }
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Ask();

        protected override GetResult? Parse(string answer) => null;
    }

    public class GetObject : GetBaseClass
    {
        ObjRef[] _objects = Array.Empty<ObjRef>();
        bool _preSelect;
        int _min = 1, _max = 1;

        public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
        public int ObjectCount => _objects.Length;

        /// <summary>
        /// The second argument is ignored here, while RhinoCommon honours it; GetMultiple always
        /// drops pre-selected objects that fail the geometry filter before it counts them.
        /// </summary>
        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) => _preSelect = enable;

        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>Picks between minimumNumber and maximumNumber objects (0 = no upper limit).</summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            _min = Math.Max(1, minimumNumber);
            _max = maximumNumber;
            _objects = Array.Empty<ObjRef>();
            var doc = RhinoDoc.ActiveDoc;
            if (_preSelect)
            {
                var pre = doc.Objects.GetSelectedObjects(false, false).Where(Accepts).ToArray();
                if (pre.Length >= _min && (_max <= 0 || pre.Length <= _max))
                {
                    _objects = pre.Select(o => new ObjRef(o)).ToArray();
                    return SetResult(GetResult.Object);
                }
            }
            return Ask();
        }

        public ObjRef Object(int index) => _objects[index];
        public ObjRef[] Objects() => _objects;

        /// <summary>Whether a document object passes the geometry filter, as Rhino treats Breps and extrusions.</summary>
        bool Accepts(RhinoObject o)
        {
            ObjectType t = o.ObjectType;
            if (o.Geometry is Brep b)
                t |= b.Faces.Count == 1 ? ObjectType.Surface : ObjectType.PolysrfFilter;
            if (o.Geometry is Extrusion)
                t |= ObjectType.Brep | ObjectType.Surface | ObjectType.PolysrfFilter;
            return (t & GeometryFilter) != 0;
        }

        protected override GetResult? Parse(string answer)
        {
            var doc = RhinoDoc.ActiveDoc;
            var picked = new List<RhinoObject>();
            // Objects are named here by their document serial numbers, separated by spaces or
            // commas, instead of being clicked in a viewport as in Rhino. Any word that is not a
            // number, or a number that is unknown, filtered out or repeated, returns null and the
            // prompt is asked again. For example, "3, 3" is rejected.
            foreach (var word in answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!uint.TryParse(word, out uint n)) return null;
                var o = doc.Objects.FindByNumber(n);
                if (o == null || !Accepts(o) || picked.Contains(o)) return null;
                picked.Add(o);
            }
            if (picked.Count < _min || (_max > 0 && picked.Count > _max)) return null;
            foreach (var o in picked.Where(o => !o.Selected)) o.Selected = o.PostPicked = true;
            _objects = picked.Select(o => new ObjRef(o)).ToArray();
            return GetResult.Object;
        }
    }
}
