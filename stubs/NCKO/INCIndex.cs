// Stands in for the maker's NCKO library: the service contract NCIndex implements.
using System.ServiceModel;

namespace NCKO
{
    [ServiceContract]
    public interface INCIndex
    {
        [OperationContract]
        System.Data.DataSet GetServiceData(System.Data.DataSet param);

        [OperationContract]
        void DoNothing();
    }
}
