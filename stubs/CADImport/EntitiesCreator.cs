// Plain stand-in for the commercial CAD library CADImport (CAD .NET): building entities from the
// editor's mouse clicks (polylines only).
namespace CADImport.Professional
{
    public enum CreatorType
    {
        None,
        Polyline
    }

    public class EntitiesCreator
    {
        private CreatorType type;

        /// <summary>The polyline the clicks are adding points to.</summary>
        internal CADPolyLine Current;

        /// <summary>Setting a type starts a new entity with the next click.</summary>
        public CreatorType Type
        {
            get => type;
            set
            {
                type = value;
                Current = null;
            }
        }
    }
}
