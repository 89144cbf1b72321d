/*
 * Five-field contact record; every property is a string that starts null, and status is free text
 * with no fixed set of values enforced here.
 */
namespace JalteNor.Model
{
    public class ContactModel
    {
        public ContactModel()
        {

        }
        public string contactid { get; set; }
        public string companyName { get; set; }
        public string contactNo { get; set; }
        public string contactType { get; set; }
        public string status { get; set; }
    }
}
