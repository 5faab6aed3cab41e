public enum TypeOfPersonageReceipt
{
    DefaultOne,
    Crystal,
    InappPurchase,
    Social
}
