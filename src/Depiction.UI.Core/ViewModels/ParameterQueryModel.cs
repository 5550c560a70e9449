/*
 * One parameter of an interaction's behaviour or condition: the element query that fills it and
 * the kind of parameter (a name of ElementFileParameterType).
 */
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    public class ParameterQueryModel : NotifyPropertyChangedBase
    {
        private string elementQuery;
        private string type;

        public string ElementQuery
        {
            get { return elementQuery; }
            set { elementQuery = value; NotifyPropertyChanged("ElementQuery"); }
        }

        public string Type
        {
            get { return type; }
            set { type = value; NotifyPropertyChanged("Type"); }
        }

        public ParameterQueryModel Clone()
        {
            return new ParameterQueryModel { ElementQuery = ElementQuery, Type = Type };
        }
    }
}
