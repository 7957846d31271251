// Stands in for the CI.QuickSave plugin: the code only imports its namespace.
namespace CI.QuickSave
{
    static class QuickSave { }
}
