/*
 * Two plain holders of public string fields, one for a license record and one for product details;
 * neither has constructors or methods, so no field is checked or filled in here.
 */
namespace FenriTra
{
 public class Lisense
 {
  public string Product;
  public string Plan;
  public string email_id;
  public string machine_id;
  public string serial_no;
  public string start_date;
  public string expire_date;
  public string STATUS;
  public string signature;
 }

 public class Product
 {
  public string pd_title;
  public string pd_version;
  public string pd_buyurl;
  public string pd_sales;
  public string pd_support;
  public string pd_helpurl;
  public string pd_support_url;
  public string pd_about_url;
  public string pd_contact_url;
  public string pd_demo_url;
 }
}
