using Caltevel.Core.Domain;

namespace Caltevel.Core.JSON
{
}
