// Stand-in for MyXls (Excel file writer): the game only names these types (ScriptBridge registers
// them with the script engine) and calls no member, so they are empty.
namespace org.in2bits.MyXls
{
    public class XlsDocument { }
    public class Worksheet { }
    public class Cells { }
    public class ColumnInfo { }
}
