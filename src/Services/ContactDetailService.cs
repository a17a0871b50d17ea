/*
 * Implements IContactDetailService with an empty class body, so it declares no members of its own.
 */
using Caltevel.Core.Domain;
using Caltevel.Core.Services.Interfaces;
using Caltevel.Core.JSON;
using Newtonsoft.Json;
using Caltevel.Core.Helpers;
using Caltevel.Core.BusinessLogic;
using System.Dynamic;

namespace Caltevel.Core.Services
{
    public class ContactDetailService : IContactDetailService
    {
    }
}
