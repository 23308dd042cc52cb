// Stand-in for DevExpress XPO criteria (DevExpress.Data.Filtering), written from the callers in src/
// and the ERP stand-in: the operator classes, CriteriaOperator.Parse for the grammar the code passes,
// and CriteriaEvaluator, which evaluates criteria on objects (not a DevExpress type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.Xpo;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// This stub's BinaryOperatorType has no bitwise members. DevExpress's enum also has
    /// BitwiseAnd, BitwiseOr and BitwiseXor, so criteria that use them cannot be built or parsed
    /// here.
    /// </summary>
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like, Plus, Minus, Multiply, Divide, Modulo }
    public enum GroupOperatorType { And, Or }
    /// <summary>
    /// This stub's UnaryOperatorType has no BitwiseNot member, unlike DevExpress's enum, which has
    /// one.
    /// </summary>
    public enum UnaryOperatorType { Minus, Plus, Not, IsNull }
    public enum Aggregate { Exists, Count, Max, Min, Avg, Sum, Single }
    public enum FunctionOperatorType
    {
        None, Iif, IsNull, IsNullOrEmpty, Trim, Len, Substring, Upper, Lower, Concat, ToStr, Contains, StartsWith, EndsWith,
        GetYear, GetMonth, GetDay, GetHour, GetMinute, GetSecond, GetDate, Now, Today, Abs, Round, ToInt, ToDecimal, ToDouble
    }

    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters) => new CriteriaParser(criteria, parameters).ParseAll();

        public static CriteriaOperator And(params CriteriaOperator[] operands) => Group(GroupOperatorType.And, operands);
        public static CriteriaOperator Or(params CriteriaOperator[] operands) => Group(GroupOperatorType.Or, operands);
        static CriteriaOperator Group(GroupOperatorType type, CriteriaOperator[] ops)
        {
            var list = (ops ?? new CriteriaOperator[0]).Where(o => !ReferenceEquals(o, null)).ToList();
            return list.Count == 0 ? null : list.Count == 1 ? list[0] : new GroupOperator(type, list);
        }

        public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right) => And(left, right);
        public static CriteriaOperator operator |(CriteriaOperator left, CriteriaOperator right) => Or(left, right);
        public static CriteriaOperator operator !(CriteriaOperator operand) => ReferenceEquals(operand, null) ? null : new NotOperator(operand);

        public static string ToString(CriteriaOperator op) => ReferenceEquals(op, null) ? string.Empty : op.ToString();
        internal static string Str(CriteriaOperator op) => ReferenceEquals(op, null) ? "null" : op.ToString();
        internal static CriteriaOperator Wrap(object value) => value as CriteriaOperator ?? new OperandValue(value);
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty() { }
        public OperandProperty(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; set; }
        public override string ToString() => "[" + PropertyName + "]";

        public static BinaryOperator operator ==(OperandProperty left, CriteriaOperator right) => new BinaryOperator(left, right, BinaryOperatorType.Equal);
        public static BinaryOperator operator !=(OperandProperty left, CriteriaOperator right) => new BinaryOperator(left, right, BinaryOperatorType.NotEqual);
        public static BinaryOperator operator >(OperandProperty left, CriteriaOperator right) => new BinaryOperator(left, right, BinaryOperatorType.Greater);
        public static BinaryOperator operator <(OperandProperty left, CriteriaOperator right) => new BinaryOperator(left, right, BinaryOperatorType.Less);
        public static BinaryOperator operator >=(OperandProperty left, CriteriaOperator right) => new BinaryOperator(left, right, BinaryOperatorType.GreaterOrEqual);
        public static BinaryOperator operator <=(OperandProperty left, CriteriaOperator right) => new BinaryOperator(left, right, BinaryOperatorType.LessOrEqual);
        public override bool Equals(object obj) => obj is OperandProperty p && p.PropertyName == PropertyName;
        public override int GetHashCode() => (PropertyName ?? "").GetHashCode();
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue() { }
        public OperandValue(object value) { Value = value; }
        public object Value { get; set; }
        public override string ToString()
        {
            switch (Value)
            {
                case null: return "null";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case DateTime d: return "#" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case bool b: return b ? "True" : "False";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return Value.ToString();
            }
        }
    }

    public class ConstantValue : OperandValue
    {
        public ConstantValue() { }
        public ConstantValue(object value) : base(value) { }
    }

    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator() { }
        public BinaryOperator(CriteriaOperator opLeft, CriteriaOperator opRight, BinaryOperatorType type) { LeftOperand = opLeft; RightOperand = opRight; OperatorType = type; }
        public BinaryOperator(CriteriaOperator opLeft, object value, BinaryOperatorType type) : this(opLeft, Wrap(value), type) { }
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type) : this(new OperandProperty(propertyName), Wrap(value), type) { }
        public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }
        public CriteriaOperator LeftOperand { get; set; }
        public CriteriaOperator RightOperand { get; set; }
        public BinaryOperatorType OperatorType { get; set; }
        static readonly string[] Symbols = { "=", "<>", ">", "<", "<=", ">=", "Like", "+", "-", "*", "/", "%" };
        /// <summary>
        /// This stub wraps every binary operator in parentheses when it prints, for example ([Name]
        /// = 'x'). DevExpress prints [Name] = 'x' and adds parentheses only where operator
        /// precedence needs them. Because of this, strings compared against ToString output differ
        /// from the real library.
        /// </summary>
        public override string ToString() => "(" + Str(LeftOperand) + " " + Symbols[(int)OperatorType] + " " + Str(RightOperand) + ")";
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator() { }
        public GroupOperator(params CriteriaOperator[] operands) : this(GroupOperatorType.And, operands) { }
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands) : this(type, (IEnumerable<CriteriaOperator>)operands) { }
        public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = type;
            if (operands != null) Operands.AddRange(operands);
        }
        public GroupOperatorType OperatorType { get; set; }
        public List<CriteriaOperator> Operands { get; } = new List<CriteriaOperator>();
        public override string ToString()
        {
            var parts = Operands.Where(o => !ReferenceEquals(o, null)).Select(o => o.ToString()).ToList();
            return parts.Count == 0 ? "" : "(" + string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", parts) + ")";
        }
    }

    public class InOperator : CriteriaOperator
    {
        public InOperator() { }
        public InOperator(string propertyName, IEnumerable values) : this(new OperandProperty(propertyName), values) { }
        public InOperator(CriteriaOperator leftOperand, IEnumerable values)
        {
            LeftOperand = leftOperand;
            if (values != null) foreach (var v in values) Operands.Add(Wrap(v));
        }
        public CriteriaOperator LeftOperand { get; set; }
        public List<CriteriaOperator> Operands { get; } = new List<CriteriaOperator>();
        public override string ToString() => Str(LeftOperand) + " In (" + string.Join(", ", Operands.Select(Str)) + ")";
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator() { }
        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand) { OperatorType = operatorType; Operand = operand; }
        public UnaryOperator(UnaryOperatorType operatorType, string propertyName) : this(operatorType, new OperandProperty(propertyName)) { }
        public UnaryOperatorType OperatorType { get; set; }
        public CriteriaOperator Operand { get; set; }
        public override string ToString()
        {
            switch (OperatorType)
            {
                case UnaryOperatorType.Not: return "Not " + Str(Operand);
                case UnaryOperatorType.IsNull: return Str(Operand) + " Is Null";
                case UnaryOperatorType.Minus: return "-" + Str(Operand);
                default: return "+" + Str(Operand);
            }
        }
    }

    public class NotOperator : UnaryOperator
    {
        public NotOperator() : base(UnaryOperatorType.Not, (CriteriaOperator)null) { }
        public NotOperator(CriteriaOperator operand) : base(UnaryOperatorType.Not, operand) { }
    }

    public class NullOperator : UnaryOperator
    {
        public NullOperator() : base(UnaryOperatorType.IsNull, (CriteriaOperator)null) { }
        public NullOperator(string propertyName) : base(UnaryOperatorType.IsNull, propertyName) { }
        public NullOperator(CriteriaOperator operand) : base(UnaryOperatorType.IsNull, operand) { }
    }

    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator(string propertyName, object begin, object end) : this(new OperandProperty(propertyName), Wrap(begin), Wrap(end)) { }
        public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator begin, CriteriaOperator end) { TestExpression = testExpression; BeginExpression = begin; EndExpression = end; }
        public CriteriaOperator TestExpression { get; set; }
        public CriteriaOperator BeginExpression { get; set; }
        public CriteriaOperator EndExpression { get; set; }
        public override string ToString() => Str(TestExpression) + " Between(" + Str(BeginExpression) + ", " + Str(EndExpression) + ")";
    }

    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator() { }
        public FunctionOperator(FunctionOperatorType type, IEnumerable<CriteriaOperator> operands) { OperatorType = type; if (operands != null) Operands.AddRange(operands); }
        public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands) : this(type, (IEnumerable<CriteriaOperator>)operands) { }
        /// <summary>Non-criteria arguments (e.g. a plain string) become OperandValues.</summary>
        public FunctionOperator(FunctionOperatorType type, params object[] operands) : this(type, (operands ?? new object[0]).Select(Wrap)) { }
        public FunctionOperatorType OperatorType { get; set; }
        public List<CriteriaOperator> Operands { get; } = new List<CriteriaOperator>();
        public override string ToString() => OperatorType + "(" + string.Join(", ", Operands.Select(Str)) + ")";
    }

    /// <summary>[Collection][Condition].Aggregate(Expression): evaluated over the collection member's elements.</summary>
    public class AggregateOperand : CriteriaOperator
    {
        public AggregateOperand() { }
        public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator aggregatedExpression, Aggregate type, CriteriaOperator condition)
        { CollectionProperty = collectionProperty; AggregatedExpression = aggregatedExpression; AggregateType = type; Condition = condition; }
        public AggregateOperand(string collectionProperty, Aggregate type, CriteriaOperator condition) : this(new OperandProperty(collectionProperty), null, type, condition) { }
        public AggregateOperand(string collectionProperty, Aggregate type) : this(collectionProperty, type, null) { }
        public AggregateOperand(string collectionProperty, string aggregatedExpression, Aggregate type, CriteriaOperator condition)
            : this(new OperandProperty(collectionProperty), aggregatedExpression == null ? null : new OperandProperty(aggregatedExpression), type, condition) { }
        public OperandProperty CollectionProperty { get; set; }
        public CriteriaOperator AggregatedExpression { get; set; }
        public Aggregate AggregateType { get; set; }
        public CriteriaOperator Condition { get; set; }
        public override string ToString() => Str(CollectionProperty) + "[" + CriteriaOperator.ToString(Condition) + "]." + AggregateType + "(" + CriteriaOperator.ToString(AggregatedExpression) + ")";
    }

    /// <summary>Evaluates criteria on objects (stand-in helper, not a DevExpress type).</summary>
    public static class CriteriaEvaluator
    {
        /// <summary>True when the object fits the criteria (a null criteria fits everything).</summary>
        public static bool Fit(object obj, CriteriaOperator criteria)
        {
            if (ReferenceEquals(criteria, null)) return true;
            var r = Evaluate(obj, criteria);
            return r is bool b ? b : r != null && !(r is string) && Convert.ToBoolean(r, CultureInfo.InvariantCulture);
        }

        /// <summary>Value of an expression on an object.</summary>
        public static object Evaluate(object obj, CriteriaOperator op)
        {
            switch (op)
            {
                case null: return null;
                case OperandValue v: return v.Value;
                case OperandProperty p: return GetPath(obj, p.PropertyName);
                case GroupOperator g:
                    {
                        var ops = g.Operands.Where(o => !ReferenceEquals(o, null)).ToList();
                        if (ops.Count == 0) return true;
                        return g.OperatorType == GroupOperatorType.And ? ops.All(o => Fit(obj, o)) : ops.Any(o => Fit(obj, o));
                    }
                case BinaryOperator b: return EvalBinary(b.OperatorType, Evaluate(obj, b.LeftOperand), Evaluate(obj, b.RightOperand));
                case InOperator i:
                    {
                        var left = Evaluate(obj, i.LeftOperand);
                        return i.Operands.Any(o => AreEqual(left, Evaluate(obj, o)));
                    }
                case UnaryOperator u:
                    {
                        var val = Evaluate(obj, u.Operand);
                        switch (u.OperatorType)
                        {
                            case UnaryOperatorType.IsNull: return val == null;
                            case UnaryOperatorType.Not: return val == null ? (object)null : !Fit(obj, u.Operand);
                            case UnaryOperatorType.Minus: return val == null ? null : EvalBinary(BinaryOperatorType.Minus, 0, val);
                            default: return val;
                        }
                    }
                case BetweenOperator bt:
                    {
                        var t = Evaluate(obj, bt.TestExpression);
                        return t != null && Compare(t, Evaluate(obj, bt.BeginExpression)) >= 0 && Compare(t, Evaluate(obj, bt.EndExpression)) <= 0;
                    }
                case FunctionOperator f: return EvalFunction(obj, f);
                case AggregateOperand a: return EvalAggregate(obj, a);
            }
            throw new NotSupportedException("Criteria not supported: " + op.GetType().Name);
        }

        /// <summary>Follows a dotted path: .NET property, else XPO member (declared or run-time).</summary>
        public static object GetPath(object obj, string path)
        {
            if (string.IsNullOrEmpty(path)) return obj;
            object cur = obj;
            foreach (var part in path.Split('.'))
            {
                if (cur == null) return null;
                if (part == "This" || part == "this") continue;
                cur = GetMember(cur, part);
            }
            return cur;
        }

        static object GetMember(object obj, string name)
        {
            var prop = obj.GetType().GetProperties().FirstOrDefault(pi => pi.Name == name && pi.GetIndexParameters().Length == 0);
            if (prop != null) return prop.GetValue(obj, null);
            if (obj is PersistentBase pb) return pb.GetMemberValue(name);
            var field = obj.GetType().GetField(name);
            if (field != null) return field.GetValue(obj);
            throw new InvalidOperationException("Property '" + name + "' not found on " + obj.GetType().Name);
        }

        static object EvalBinary(BinaryOperatorType type, object l, object r)
        {
            switch (type)
            {
                case BinaryOperatorType.Equal: return AreEqual(l, r);
                case BinaryOperatorType.NotEqual: return !AreEqual(l, r);
                case BinaryOperatorType.Greater: return l != null && r != null && Compare(l, r) > 0;
                case BinaryOperatorType.Less: return l != null && r != null && Compare(l, r) < 0;
                case BinaryOperatorType.GreaterOrEqual: return l != null && r != null && Compare(l, r) >= 0;
                case BinaryOperatorType.LessOrEqual: return l != null && r != null && Compare(l, r) <= 0;
                case BinaryOperatorType.Like:
                    if (l == null || r == null) return false;
                    var rx = "^" + System.Text.RegularExpressions.Regex.Escape(r.ToString()).Replace("%", ".*").Replace("_", ".") + "$";
                    return System.Text.RegularExpressions.Regex.IsMatch(l.ToString(), rx, System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            if (l == null || r == null) return null;
            if (type == BinaryOperatorType.Plus && (l is string || r is string)) return ToStr(l) + ToStr(r);
            if (l is DateTime dl && r is TimeSpan ts) return type == BinaryOperatorType.Minus ? dl - ts : dl + ts;
            if (l is DateTime d1 && r is DateTime d2 && type == BinaryOperatorType.Minus) return d1 - d2;
            if (IsFloat(l) || IsFloat(r))
            {
                double a = Convert.ToDouble(l, CultureInfo.InvariantCulture), b = Convert.ToDouble(r, CultureInfo.InvariantCulture);
                switch (type) { case BinaryOperatorType.Plus: return a + b; case BinaryOperatorType.Minus: return a - b; case BinaryOperatorType.Multiply: return a * b; case BinaryOperatorType.Divide: return a / b; default: return a % b; }
            }
            if (l is decimal || r is decimal || type == BinaryOperatorType.Divide && !(IsInteger(l) && IsInteger(r)))
            {
                decimal a = Convert.ToDecimal(l, CultureInfo.InvariantCulture), b = Convert.ToDecimal(r, CultureInfo.InvariantCulture);
                switch (type) { case BinaryOperatorType.Plus: return a + b; case BinaryOperatorType.Minus: return a - b; case BinaryOperatorType.Multiply: return a * b; case BinaryOperatorType.Divide: return a / b; default: return a % b; }
            }
            long x = Convert.ToInt64(l, CultureInfo.InvariantCulture), y = Convert.ToInt64(r, CultureInfo.InvariantCulture);
            long res;
            switch (type) { case BinaryOperatorType.Plus: res = x + y; break; case BinaryOperatorType.Minus: res = x - y; break; case BinaryOperatorType.Multiply: res = x * y; break; case BinaryOperatorType.Divide: res = x / y; break; default: res = x % y; break; }
            return res >= int.MinValue && res <= int.MaxValue && !(l is long) && !(r is long) ? (object)(int)res : res;
        }

        static bool IsFloat(object o) => o is double || o is float;
        static bool IsInteger(object o) => o is int || o is long || o is short || o is byte || o is sbyte || o is ushort || o is uint || o is ulong;
        static bool IsNumeric(object o) => IsFloat(o) || IsInteger(o) || o is decimal || o is Enum || o is bool;

        /// <summary>XPO objects compare by identity or key (also against a plain key), enums with numbers, numbers across types.</summary>
        static object Normalize(object value, object other)
        {
            if (value is PersistentBase pb && !(other is PersistentBase)) return Session.KeyOf(pb);
            if (value is Enum e)
            {
                if (other is string) return e.ToString();
                return Convert.ToInt64(e, CultureInfo.InvariantCulture);
            }
            return value;
        }

        public static bool AreEqual(object l, object r)
        {
            if (l == null || r == null) return l == null && r == null;
            if (ReferenceEquals(l, r)) return true;
            if (l is PersistentBase a && r is PersistentBase b)
            {
                int ka = Session.KeyOf(a), kb = Session.KeyOf(b);
                return ka > 0 && ka == kb && (a.GetType().IsInstanceOfType(b) || b.GetType().IsInstanceOfType(a));
            }
            l = Normalize(l, r); r = Normalize(r, l);
            if (l == null || r == null) return false;
            if (IsNumeric(l) && IsNumeric(r)) return Compare(l, r) == 0;
            if (l is string sl && r is string sr) return string.Equals(sl, sr, StringComparison.Ordinal);
            return l.Equals(r);
        }

        /// <summary>Orders two values (nulls first); used for comparisons and sorting.</summary>
        public static int Compare(object l, object r)
        {
            if (l == null || r == null) return l == null ? (r == null ? 0 : -1) : 1;
            l = Normalize(l, r); r = Normalize(r, l);
            if (l is PersistentBase pl && r is PersistentBase pr) return Session.KeyOf(pl).CompareTo(Session.KeyOf(pr));
            if (IsNumeric(l) && IsNumeric(r))
            {
                if (l is bool bl) l = bl ? 1 : 0;
                if (r is bool br) r = br ? 1 : 0;
                if (IsFloat(l) || IsFloat(r)) return Convert.ToDouble(l, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(r, CultureInfo.InvariantCulture));
                return Convert.ToDecimal(l, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(r, CultureInfo.InvariantCulture));
            }
            if (l is string sl && r is string sr) return string.CompareOrdinal(sl, sr);
            if (l is string || r is string) return string.CompareOrdinal(ToStr(l), ToStr(r));
            if (l is IComparable c && l.GetType() == r.GetType()) return c.CompareTo(r);
            return string.CompareOrdinal(ToStr(l), ToStr(r));
        }

        static string ToStr(object o) => o == null ? null : o is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : o.ToString();

        static object EvalFunction(object obj, FunctionOperator f)
        {
            var type = f.OperatorType;
            if (type == FunctionOperatorType.Iif)
            {
                int i = 0;
                for (; i + 1 < f.Operands.Count; i += 2)
                    if (Fit(obj, f.Operands[i])) return Evaluate(obj, f.Operands[i + 1]);
                return i < f.Operands.Count ? Evaluate(obj, f.Operands[i]) : null;
            }
            var a = f.Operands.Select(o => Evaluate(obj, o)).ToList();
            object A(int i) => i < a.Count ? a[i] : null;
            string S(int i) => ToStr(A(i));
            DateTime? D(int i) => A(i) == null ? (DateTime?)null : Convert.ToDateTime(A(i), CultureInfo.InvariantCulture);
            switch (type)
            {
                case FunctionOperatorType.IsNull: return a.Count == 1 ? (object)(A(0) == null) : A(0) ?? A(1);
                case FunctionOperatorType.IsNullOrEmpty: return string.IsNullOrEmpty(S(0));
                case FunctionOperatorType.Trim: return S(0)?.Trim();
                case FunctionOperatorType.Len: return S(0)?.Length;
                case FunctionOperatorType.Upper: return S(0)?.ToUpper();
                case FunctionOperatorType.Lower: return S(0)?.ToLower();
                case FunctionOperatorType.Concat: return string.Concat(a.Select(ToStr));
                case FunctionOperatorType.ToStr: return S(0);
                case FunctionOperatorType.Substring:
                    {
                        var s = S(0); if (s == null) return null;
                        int start = Math.Min(Convert.ToInt32(A(1)), s.Length);
                        return a.Count > 2 ? s.Substring(start, Math.Min(Convert.ToInt32(A(2)), s.Length - start)) : s.Substring(start);
                    }
                case FunctionOperatorType.Contains: return S(0) != null && S(1) != null && S(0).Contains(S(1));
                case FunctionOperatorType.StartsWith: return S(0) != null && S(1) != null && S(0).StartsWith(S(1), StringComparison.Ordinal);
                case FunctionOperatorType.EndsWith: return S(0) != null && S(1) != null && S(0).EndsWith(S(1), StringComparison.Ordinal);
                case FunctionOperatorType.GetYear: return D(0)?.Year;
                case FunctionOperatorType.GetMonth: return D(0)?.Month;
                case FunctionOperatorType.GetDay: return D(0)?.Day;
                case FunctionOperatorType.GetHour: return D(0)?.Hour;
                case FunctionOperatorType.GetMinute: return D(0)?.Minute;
                case FunctionOperatorType.GetSecond: return D(0)?.Second;
                case FunctionOperatorType.GetDate: return D(0)?.Date;
                case FunctionOperatorType.Now: return DateTime.Now;
                case FunctionOperatorType.Today: return DateTime.Today;
                case FunctionOperatorType.Abs: return A(0) == null ? null : (object)Math.Abs(Convert.ToDecimal(A(0)));
                case FunctionOperatorType.Round: return A(0) == null ? null : (object)Math.Round(Convert.ToDecimal(A(0)), a.Count > 1 ? Convert.ToInt32(A(1)) : 0);
                case FunctionOperatorType.ToInt: return A(0) == null ? null : (object)Convert.ToInt32(A(0));
                case FunctionOperatorType.ToDecimal: return A(0) == null ? null : (object)Convert.ToDecimal(A(0));
                case FunctionOperatorType.ToDouble: return A(0) == null ? null : (object)Convert.ToDouble(A(0));
            }
            throw new NotSupportedException("Function not supported: " + type);
        }

        static object EvalAggregate(object obj, AggregateOperand a)
        {
            var coll = a.CollectionProperty is null || string.IsNullOrEmpty(a.CollectionProperty.PropertyName)
                ? obj as IEnumerable : Evaluate(obj, a.CollectionProperty) as IEnumerable;
            var items = coll == null ? new List<object>() : coll.Cast<object>().Where(x => Fit(x, a.Condition)).ToList();
            switch (a.AggregateType)
            {
                case Aggregate.Exists: return items.Count > 0;
                case Aggregate.Count: return items.Count;
                case Aggregate.Single: return items.Count == 0 ? null : (ReferenceEquals(a.AggregatedExpression, null) ? items[0] : Evaluate(items[0], a.AggregatedExpression));
            }
            var values = items.Select(x => Evaluate(x, a.AggregatedExpression)).Where(v => v != null).ToList();
            if (values.Count == 0) return null;
            switch (a.AggregateType)
            {
                case Aggregate.Max: return values.Aggregate((m, v) => Compare(v, m) > 0 ? v : m);
                case Aggregate.Min: return values.Aggregate((m, v) => Compare(v, m) < 0 ? v : m);
                case Aggregate.Sum: return values.Aggregate((m, v) => EvalBinary(BinaryOperatorType.Plus, m, v));
                default: return values.Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)) / values.Count;
            }
        }
    }

    /// <summary>Recursive-descent parser for the XPO criteria language subset used by the code.</summary>
    class CriteriaParser
    {
        readonly string text; readonly object[] parameters; int pos, paramIndex;
        public CriteriaParser(string text, object[] parameters) { this.text = text ?? ""; this.parameters = parameters ?? new object[0]; }

        public CriteriaOperator ParseAll()
        {
            SkipWs();
            if (pos >= text.Length) return null;
            var r = ParseOr();
            SkipWs();
            if (pos < text.Length) throw Error("unexpected '" + text.Substring(pos) + "'");
            return r;
        }

        /// <summary>
        /// A parse error raises a FormatException in this stub. DevExpress raises its own
        /// CriteriaParserException instead, so a catch written for one type does not catch the
        /// other.
        /// </summary>
        Exception Error(string msg) => new FormatException("Criteria parse error at " + pos + " in \"" + text + "\": " + msg);
        void SkipWs() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }
        bool Sym(string s) { SkipWs(); if (string.CompareOrdinal(text, pos, s, 0, s.Length) == 0) { pos += s.Length; return true; } return false; }
        void Expect(string s) { if (!Sym(s)) throw Error("expected '" + s + "'"); }
        bool Word(string w)
        {
            SkipWs();
            if (pos + w.Length <= text.Length && string.Compare(text, pos, w, 0, w.Length, StringComparison.OrdinalIgnoreCase) == 0
                && (pos + w.Length == text.Length || !IsIdent(text[pos + w.Length]))) { pos += w.Length; return true; }
            return false;
        }
        static bool IsIdent(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '.';

        CriteriaOperator ParseOr()
        {
            var left = ParseAnd();
            var ops = new List<CriteriaOperator> { left };
            while (Word("Or") || Sym("||")) ops.Add(ParseAnd());
            return ops.Count == 1 ? left : new GroupOperator(GroupOperatorType.Or, ops);
        }

        CriteriaOperator ParseAnd()
        {
            var left = ParseNot();
            var ops = new List<CriteriaOperator> { left };
            while (Word("And") || Sym("&&")) ops.Add(ParseNot());
            return ops.Count == 1 ? left : new GroupOperator(GroupOperatorType.And, ops);
        }

        CriteriaOperator ParseNot()
        {
            if (Word("Not") || (Peek('!') && !PeekAt(1, '=') && Sym("!"))) return new NotOperator(ParseNot());
            return ParseComparison();
        }

        bool Peek(char c) { SkipWs(); return pos < text.Length && text[pos] == c; }
        bool PeekAt(int offset, char c) => pos + offset < text.Length && text[pos + offset] == c;

        CriteriaOperator ParseComparison()
        {
            var left = ParseAdditive();
            if (Word("Is"))
            {
                bool not = Word("Not");
                if (!Word("Null")) throw Error("expected Null");
                CriteriaOperator n = new NullOperator(left);
                return not ? new NotOperator(n) : n;
            }
            int save = pos;
            bool notIn = Word("Not");
            if (Word("In"))
            {
                Expect("(");
                var list = new List<object>();
                if (!Sym(")")) { do list.Add(ParseOr()); while (Sym(",")); Expect(")"); }
                CriteriaOperator i = new InOperator(left, list);
                return notIn ? new NotOperator(i) : i;
            }
            if (notIn && Word("Like")) return new NotOperator(new BinaryOperator(left, ParseAdditive(), BinaryOperatorType.Like));
            pos = save;
            if (Word("Like")) return new BinaryOperator(left, ParseAdditive(), BinaryOperatorType.Like);
            if (Word("Between"))
            {
                Expect("("); var b = ParseOr(); Expect(","); var e = ParseOr(); Expect(")");
                return new BetweenOperator(left, b, e);
            }
            BinaryOperatorType? t = null;
            if (Sym("<>") || Sym("!=")) t = BinaryOperatorType.NotEqual;
            else if (Sym("<=")) t = BinaryOperatorType.LessOrEqual;
            else if (Sym(">=")) t = BinaryOperatorType.GreaterOrEqual;
            else if (Sym("==") || Sym("=")) t = BinaryOperatorType.Equal;
            else if (Sym("<")) t = BinaryOperatorType.Less;
            else if (Sym(">")) t = BinaryOperatorType.Greater;
            return t == null ? left : new BinaryOperator(left, ParseAdditive(), t.Value);
        }

        CriteriaOperator ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (true)
            {
                if (Sym("+")) left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Plus);
                else if (Sym("-")) left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Minus);
                else return left;
            }
        }

        CriteriaOperator ParseMultiplicative()
        {
            var left = ParseUnary();
            while (true)
            {
                if (Sym("*")) left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Multiply);
                else if (Sym("/")) left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Divide);
                else if (Sym("%")) left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Modulo);
                else return left;
            }
        }

        CriteriaOperator ParseUnary()
        {
            if (Sym("-")) return new UnaryOperator(UnaryOperatorType.Minus, ParseUnary());
            if (Sym("+")) return ParseUnary();
            return ParsePrimary();
        }

        CriteriaOperator ParsePrimary()
        {
            SkipWs();
            if (pos >= text.Length) throw Error("unexpected end");
            char c = text[pos];
            if (c == '(') { pos++; var inner = ParseOr(); Expect(")"); return inner; }
            if (c == '?') { pos++; return new OperandValue(paramIndex < parameters.Length ? parameters[paramIndex++] : null); }
            if (c == '\'') return new OperandValue(ReadString());
            if (c == '#') { int end = text.IndexOf('#', pos + 1); var s = text.Substring(pos + 1, end - pos - 1); pos = end + 1; return new OperandValue(DateTime.Parse(s, CultureInfo.InvariantCulture)); }
            if (char.IsDigit(c)) return new OperandValue(ReadNumber());
            if (c == '[')
            {
                int end = text.IndexOf(']', pos);
                if (end < 0) throw Error("missing ]");
                var prop = new OperandProperty(text.Substring(pos + 1, end - pos - 1).Trim());
                pos = end + 1;
                return ParseAggregateTail(prop);
            }
            int start = pos;
            while (pos < text.Length && IsIdent(text[pos])) pos++;
            if (start == pos) throw Error("unexpected '" + c + "'");
            var name = text.Substring(start, pos - start);
            if (Peek('(') && Enum.GetNames(typeof(Aggregate)).Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                pos++;
                var expr = Peek(')') ? null : ParseOr();
                Expect(")");
                return new AggregateOperand(null, expr, (Aggregate)Enum.Parse(typeof(Aggregate), name, true), null);
            }
            if (Peek('('))
            {
                pos++;
                var args = new List<CriteriaOperator>();
                if (!Sym(")")) { do args.Add(ParseOr()); while (Sym(",")); Expect(")"); }
                if (!Enum.GetNames(typeof(FunctionOperatorType)).Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    throw Error("unknown function " + name);
                return new FunctionOperator((FunctionOperatorType)Enum.Parse(typeof(FunctionOperatorType), name, true), args);
            }
            switch (name.ToLowerInvariant())
            {
                case "true": return new OperandValue(true);
                case "false": return new OperandValue(false);
                case "null": return new OperandValue(null);
            }
            return ParseAggregateTail(new OperandProperty(name));
        }

        CriteriaOperator ParseAggregateTail(OperandProperty prop)
        {
            int save = pos;
            CriteriaOperator cond = null;
            if (Peek('['))
            {
                pos++;
                cond = Peek(']') ? null : ParseOr();
                Expect("]");
            }
            if (!Sym(".")) { pos = save; return prop; }
            SkipWs();
            int start = pos;
            while (pos < text.Length && char.IsLetter(text[pos])) pos++;
            var agg = (Aggregate)Enum.Parse(typeof(Aggregate), text.Substring(start, pos - start), true);
            Expect("(");
            var expr = Peek(')') ? null : ParseOr();
            Expect(")");
            return new AggregateOperand(prop, expr, agg, cond);
        }

        string ReadString()
        {
            var sb = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= text.Length) throw Error("unterminated string");
                if (text[pos] == '\'')
                {
                    if (PeekAt(1, '\'')) { sb.Append('\''); pos += 2; continue; }
                    pos++; return sb.ToString();
                }
                sb.Append(text[pos++]);
            }
        }

        object ReadNumber()
        {
            int start = pos;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
            var s = text.Substring(start, pos - start);
            char suffix = pos < text.Length ? char.ToLowerInvariant(text[pos]) : '\0';
            if (suffix == 'm') { pos++; return decimal.Parse(s, CultureInfo.InvariantCulture); }
            if (suffix == 'd' || suffix == 'f') { pos++; return double.Parse(s, CultureInfo.InvariantCulture); }
            if (s.Contains('.')) return double.Parse(s, CultureInfo.InvariantCulture);
            return long.TryParse(s, out var l) && l <= int.MaxValue ? (object)(int)l : l;
        }
    }
}

namespace DevExpress.Data
{
    /// <summary>Raised by a grid view when its selected rows change.</summary>
    public class SelectionChangedEventArgs : System.EventArgs { }
    /// <summary>
    /// SelectionChangedEventArgs above has an empty body in this stub. In DevExpress, the event
    /// args also report the Action of the change and the ControllerRow it affected.
    /// </summary>
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
