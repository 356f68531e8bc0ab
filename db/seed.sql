-- The least data a person needs to sign in and try each job. Sign in as admin / admin.
-- The licence expiry lies in the past: the check stays in force.
insert into tbl_master_company (cmp_internalId, cmp_Name, cmp_ExpireDate) values ('COR0000001', 'Demo Securities Ltd', '2024-03-31');

insert into tbl_master_Exchange values (1, 'NSE'), (2, 'BSE');

insert into tbl_master_segment values
    (1, 'NSE-CM', 1),
    (4, 'BSE-CM', 4),
    (9, 'NSDL', null),
    (10, 'CDSL', null);

insert into tbl_master_companyExchange values
    (11, 'COR0000001', 1, 'CM', 'NSE-CM', '13579'),
    (14, 'COR0000001', 2, 'CM', 'BSE-CM', '2468'),
    (19, 'COR0000001', null, null, 'NSDL', 'IN300999'),
    (20, 'COR0000001', null, null, 'CDSL', '12088800');

insert into tbl_master_user (user_name, user_loginId, user_password, User_EntryProfile, user_lastsegement)
    values ('Administrator', 'admin', 'admin', 'F', 1),
           ('Viewer', 'viewer', 'viewer', 'V', 1);

insert into tbl_trans_LastSegment values
    (1, 1, 'COR0000001', '2026-2027', '2026240', 'N'),
    (1, 4, 'COR0000001', '2026-2027', '2026240', 'D'),
    (1, 9, 'COR0000001', '2026-2027', null, null),
    (1, 10, 'COR0000001', '2026-2027', null, null),
    (2, 1, 'COR0000001', '2026-2027', '2026240', 'N');

insert into Master_Settlements (Settlements_Number, Settlements_TypeSuffix, Settlements_ExchangeSegmentID,
    Settlements_StartDateTime, Settlements_FundsPayin, Settlements_EndDateTime) values
    ('2026240', 'N', 1, '2026-12-10', '2026-12-11', '2026-12-10'),
    ('2026240', 'D', 4, '2026-12-10', '2026-12-11', '2026-12-10');

insert into tbl_master_country values (1, 'India'), (2, 'United Kingdom');
insert into tbl_master_state values (1, 'Maharashtra', 1), (2, 'West Bengal', 1), (3, 'England', 2);
insert into tbl_master_city values (1, 'Mumbai', 1), (2, 'Pune', 1), (3, 'Kolkata', 2), (4, 'London', 3);
insert into tbl_master_familyrelationship values (1, 'Spouse'), (2, 'Son'), (3, 'Daughter'), (4, 'Father'), (5, 'Mother');
insert into tbl_master_legalstatus values (1, 'Individual'), (2, 'Corporate'), (3, 'HUF');
insert into master_currency values (1, 'Indian Rupee', 'INR'), (2, 'US Dollar', 'USD');

insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_UCC, cnt_contactType, cnt_legalStatus, cnt_branchId, cnt_RegistrationDate, cnt_email, cnt_PAN) values
    ('CLA0000001', 'Asha Mehta', 'C001', 'Client', 1, 1, '2026-01-15', 'asha@example.com', 'ABCPM1234A'),
    ('CLA0000002', 'Ravi Kumar', 'C002', 'Client', 1, 1, '2026-06-20', 'ravi@example.com', 'ABCPK5678B'),
    ('CLA0000003', 'Sunrise Traders Pvt Ltd', 'C003', 'Client', 2, 2, '2025-11-02', 'accounts@sunrise.example.com', 'AAACS9999C');

insert into tbl_master_contactExchange values
    ('CLA0000001', 'COR0000001', 'NSE-CM', 'C001', '2026-01-15'),
    ('CLA0000002', 'COR0000001', 'NSE-CM', 'C002', '2026-06-20'),
    ('CLA0000003', 'COR0000001', 'BSE-CM', 'C003', '2025-11-02');

insert into Master_Products (Products_Symbol, Products_Series, Products_ISIN) values
    ('RELIANCE', 'EQ', 'INE002A01018'),
    ('INFY', 'EQ', 'INE009A01021'),
    ('TCS', 'EQ', 'INE467B01029');

insert into Master_NsdlClients values
    ('IN300999', '10000001', 'Asha Mehta', null, null, 1, 'N'),
    ('IN300999', '10000002', 'Ravi Kumar', 'Meera Kumar', null, 1, 'N');

insert into Master_CDSLClients values
    ('12088800', '00000001', '1208880000000001', 'Asha Mehta', 'Anil Mehta', null, 1, null, 'N'),
    ('12088800', '00000002', '1208880000000002', 'Ravi Kumar', null, null, 1, null, 'N');

insert into Trans_AccountsLedger (AccountsLedger_MainAccountID, AccountsLedger_SubAccountID, AccountsLedger_TransactionDate,
    AccountsLedger_AmountDr, AccountsLedger_AmountCr, AccountsLedger_ExchangeSegmentID, AccountsLedger_CompanyID) values
    ('SYSTM00042', '00000001', '2026-10-01', 1500.00, 0, '20', 'COR0000001'),
    ('SYSTM00042', '00000001', '2026-11-01', 0, 250.50, '20', 'COR0000001');
