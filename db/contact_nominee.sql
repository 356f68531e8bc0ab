-- Contact_Nominee.aspx: a contact's nominees (up to three, with a guardian for each minor) in one
-- row keyed by the contact, and PRC_CONTACTNOMINEEINSERTUPDATEFETCH, which fetches, stores and
-- deletes that row. Lookups (relation, country, state, city, ID type) are stored as ids; the fetch
-- gives them back also as the texts the page's lists show. An empty date of birth is stored as
-- 1900-01-01, as the code's database stores '' in a datetime.
drop function if exists PRC_CONTACTNOMINEEINSERTUPDATEFETCH cascade;
drop table if exists tbl_master_contactNominee cascade;

create table tbl_master_contactNominee (
    Nominee_CntInternalId varchar(10) primary key,
    Nominee_IsDetails1 boolean, Nominee_Name1 varchar(100), Nominee_Share1 numeric(5,2),
    Nominee_RelationID1 int, Nominee_Address1 varchar(300), Nominee_CountryID1 int, Nominee_StateID1 int,
    Nominee_CityID1 int, Nominee_PinCode1 varchar(10), Nominee_MobilePhone1 varchar(20),
    Nominee_Email1 varchar(100), Nominee_IDTypeID1 int, Nominee_IDValue1 varchar(50),
    Nominee_IsMinor1 boolean, Nominee_MinorDOB1 timestamp, Nominee_Guardian1 varchar(100),
    Nominee_GrdnAddress1 varchar(300), Nominee_GrdnCountryID1 int, Nominee_GrdnStateID1 int,
    Nominee_GrdnCityID1 int, Nominee_GrdnPinCode1 varchar(10), Nominee_GrdnMobilePhone1 varchar(20),
    Nominee_GrdnEmail1 varchar(100), Nominee_GrdnRelationID1 int, Nominee_GrdnIDTypeID1 int,
    Nominee_GrdnIDValue1 varchar(50), Nominee_IsDetails2 boolean, Nominee_Name2 varchar(100),
    Nominee_Share2 numeric(5,2), Nominee_RelationID2 int, Nominee_Address2 varchar(300),
    Nominee_CountryID2 int, Nominee_StateID2 int, Nominee_CityID2 int, Nominee_PinCode2 varchar(10),
    Nominee_MobilePhone2 varchar(20), Nominee_Email2 varchar(100), Nominee_IDTypeID2 int,
    Nominee_IDValue2 varchar(50), Nominee_IsMinor2 boolean, Nominee_MinorDOB2 timestamp,
    Nominee_Guardian2 varchar(100), Nominee_GrdnAddress2 varchar(300), Nominee_GrdnCountryID2 int,
    Nominee_GrdnStateID2 int, Nominee_GrdnCityID2 int, Nominee_GrdnPinCode2 varchar(10),
    Nominee_GrdnMobilePhone2 varchar(20), Nominee_GrdnEmail2 varchar(100), Nominee_GrdnRelationID2 int,
    Nominee_GrdnIDTypeID2 int, Nominee_GrdnIDValue2 varchar(50), Nominee_IsDetails3 boolean,
    Nominee_Name3 varchar(100), Nominee_Share3 numeric(5,2), Nominee_RelationID3 int,
    Nominee_Address3 varchar(300), Nominee_CountryID3 int, Nominee_StateID3 int, Nominee_CityID3 int,
    Nominee_PinCode3 varchar(10), Nominee_MobilePhone3 varchar(20), Nominee_Email3 varchar(100),
    Nominee_IDTypeID3 int, Nominee_IDValue3 varchar(50), Nominee_IsMinor3 boolean,
    Nominee_MinorDOB3 timestamp, Nominee_Guardian3 varchar(100), Nominee_GrdnAddress3 varchar(300),
    Nominee_GrdnCountryID3 int, Nominee_GrdnStateID3 int, Nominee_GrdnCityID3 int,
    Nominee_GrdnPinCode3 varchar(10), Nominee_GrdnMobilePhone3 varchar(20), Nominee_GrdnEmail3 varchar(100),
    Nominee_GrdnRelationID3 int, Nominee_GrdnIDTypeID3 int, Nominee_GrdnIDValue3 varchar(50),
    Nominee_OptedOut boolean,
    Nominee_CreateUser varchar(10),
    Nominee_CreateDate timestamp,
    Nominee_LastModifyUser varchar(10),
    Nominee_LastModifyDate timestamp
);

create function PRC_CONTACTNOMINEEINSERTUPDATEFETCH(
    Action varchar, Cnt_internalId varchar, USERID varchar default null,
    Nominee_IsDetails1 boolean default false, Nominee_Name1 varchar default '',
    Nominee_Share1 varchar default '0', Nominee_Relation1 varchar default '0',
    Nominee_Address1 varchar default '', Nominee_Country1 varchar default '0',
    Nominee_State1 varchar default '0', Nominee_City1 varchar default '0',
    Nominee_PinCode1 varchar default '', Nominee_MobilePhone1 varchar default '',
    Nominee_Email1 varchar default '', Nominee_IDType1 varchar default '0',
    Nominee_IDValue1 varchar default '', Nominee_IsMinor1 boolean default false,
    Nominee_MinorDOB1 varchar default '', Nominee_Guardian1 varchar default '',
    Nominee_GrdnAddress1 varchar default '', Nominee_GrdnCountry1 varchar default '0',
    Nominee_GrdnState1 varchar default '0', Nominee_GrdnCity1 varchar default '0',
    Nominee_GrdnPinCode1 varchar default '', Nominee_GrdnMobilePhone1 varchar default '',
    Nominee_GrdnEmail1 varchar default '', Nominee_GrdnRelation1 varchar default '0',
    Nominee_GrdnIDType1 varchar default '0', Nominee_GrdnIDValue1 varchar default '',
    Nominee_IsDetails2 boolean default false, Nominee_Name2 varchar default '',
    Nominee_Share2 varchar default '0', Nominee_Relation2 varchar default '0',
    Nominee_Address2 varchar default '', Nominee_Country2 varchar default '0',
    Nominee_State2 varchar default '0', Nominee_City2 varchar default '0',
    Nominee_PinCode2 varchar default '', Nominee_MobilePhone2 varchar default '',
    Nominee_Email2 varchar default '', Nominee_IDType2 varchar default '0',
    Nominee_IDValue2 varchar default '', Nominee_IsMinor2 boolean default false,
    Nominee_MinorDOB2 varchar default '', Nominee_Guardian2 varchar default '',
    Nominee_GrdnAddress2 varchar default '', Nominee_GrdnCountry2 varchar default '0',
    Nominee_GrdnState2 varchar default '0', Nominee_GrdnCity2 varchar default '0',
    Nominee_GrdnPinCode2 varchar default '', Nominee_GrdnMobilePhone2 varchar default '',
    Nominee_GrdnEmail2 varchar default '', Nominee_GrdnRelation2 varchar default '0',
    Nominee_GrdnIDType2 varchar default '0', Nominee_GrdnIDValue2 varchar default '',
    Nominee_IsDetails3 boolean default false, Nominee_Name3 varchar default '',
    Nominee_Share3 varchar default '0', Nominee_Relation3 varchar default '0',
    Nominee_Address3 varchar default '', Nominee_Country3 varchar default '0',
    Nominee_State3 varchar default '0', Nominee_City3 varchar default '0',
    Nominee_PinCode3 varchar default '', Nominee_MobilePhone3 varchar default '',
    Nominee_Email3 varchar default '', Nominee_IDType3 varchar default '0',
    Nominee_IDValue3 varchar default '', Nominee_IsMinor3 boolean default false,
    Nominee_MinorDOB3 varchar default '', Nominee_Guardian3 varchar default '',
    Nominee_GrdnAddress3 varchar default '', Nominee_GrdnCountry3 varchar default '0',
    Nominee_GrdnState3 varchar default '0', Nominee_GrdnCity3 varchar default '0',
    Nominee_GrdnPinCode3 varchar default '', Nominee_GrdnMobilePhone3 varchar default '',
    Nominee_GrdnEmail3 varchar default '', Nominee_GrdnRelation3 varchar default '0',
    Nominee_GrdnIDType3 varchar default '0', Nominee_GrdnIDValue3 varchar default '',
    Nominee_OptedOut boolean default false)
returns setof refcursor language plpgsql as $$
declare
    nominee refcursor := 'nominee';
begin
    if Action = 'FetchNomineeDetails' then
        open nominee for
        with idtype(id, text) as (values (1, 'Photograph & Signature'), (2, 'PAN'), (3, 'Aadhaar'),
            (4, 'Saving Bank account no.'), (5, 'Proof of Identity'), (6, 'Demat Account ID'))
        select n.*,
            n1r.fam_familyRelationship as Nominee_Relation1, n1co.cou_country as Nominee_Country1,
            n1s.state as Nominee_State1, n1ci.city_name as Nominee_City1, n1t.text as Nominee_IDType1,
            g1r.fam_familyRelationship as Nominee_GrdnRelation1, g1co.cou_country as Nominee_GrdnCountry1,
            g1s.state as Nominee_GrdnState1, g1ci.city_name as Nominee_GrdnCity1, g1t.text as Nominee_GrdnIDType1,
            n2r.fam_familyRelationship as Nominee_Relation2, n2co.cou_country as Nominee_Country2,
            n2s.state as Nominee_State2, n2ci.city_name as Nominee_City2, n2t.text as Nominee_IDType2,
            g2r.fam_familyRelationship as Nominee_GrdnRelation2, g2co.cou_country as Nominee_GrdnCountry2,
            g2s.state as Nominee_GrdnState2, g2ci.city_name as Nominee_GrdnCity2, g2t.text as Nominee_GrdnIDType2,
            n3r.fam_familyRelationship as Nominee_Relation3, n3co.cou_country as Nominee_Country3,
            n3s.state as Nominee_State3, n3ci.city_name as Nominee_City3, n3t.text as Nominee_IDType3,
            g3r.fam_familyRelationship as Nominee_GrdnRelation3, g3co.cou_country as Nominee_GrdnCountry3,
            g3s.state as Nominee_GrdnState3, g3ci.city_name as Nominee_GrdnCity3, g3t.text as Nominee_GrdnIDType3
        from tbl_master_contactNominee n
            left join tbl_master_familyrelationship n1r on n1r.fam_id = n.Nominee_RelationID1
            left join tbl_master_country n1co on n1co.cou_id = n.Nominee_CountryID1
            left join tbl_master_state n1s on n1s.id = n.Nominee_StateID1
            left join tbl_master_city n1ci on n1ci.city_id = n.Nominee_CityID1
            left join idtype n1t on n1t.id = n.Nominee_IDTypeID1
            left join tbl_master_familyrelationship g1r on g1r.fam_id = n.Nominee_GrdnRelationID1
            left join tbl_master_country g1co on g1co.cou_id = n.Nominee_GrdnCountryID1
            left join tbl_master_state g1s on g1s.id = n.Nominee_GrdnStateID1
            left join tbl_master_city g1ci on g1ci.city_id = n.Nominee_GrdnCityID1
            left join idtype g1t on g1t.id = n.Nominee_GrdnIDTypeID1
            left join tbl_master_familyrelationship n2r on n2r.fam_id = n.Nominee_RelationID2
            left join tbl_master_country n2co on n2co.cou_id = n.Nominee_CountryID2
            left join tbl_master_state n2s on n2s.id = n.Nominee_StateID2
            left join tbl_master_city n2ci on n2ci.city_id = n.Nominee_CityID2
            left join idtype n2t on n2t.id = n.Nominee_IDTypeID2
            left join tbl_master_familyrelationship g2r on g2r.fam_id = n.Nominee_GrdnRelationID2
            left join tbl_master_country g2co on g2co.cou_id = n.Nominee_GrdnCountryID2
            left join tbl_master_state g2s on g2s.id = n.Nominee_GrdnStateID2
            left join tbl_master_city g2ci on g2ci.city_id = n.Nominee_GrdnCityID2
            left join idtype g2t on g2t.id = n.Nominee_GrdnIDTypeID2
            left join tbl_master_familyrelationship n3r on n3r.fam_id = n.Nominee_RelationID3
            left join tbl_master_country n3co on n3co.cou_id = n.Nominee_CountryID3
            left join tbl_master_state n3s on n3s.id = n.Nominee_StateID3
            left join tbl_master_city n3ci on n3ci.city_id = n.Nominee_CityID3
            left join idtype n3t on n3t.id = n.Nominee_IDTypeID3
            left join tbl_master_familyrelationship g3r on g3r.fam_id = n.Nominee_GrdnRelationID3
            left join tbl_master_country g3co on g3co.cou_id = n.Nominee_GrdnCountryID3
            left join tbl_master_state g3s on g3s.id = n.Nominee_GrdnStateID3
            left join tbl_master_city g3ci on g3ci.city_id = n.Nominee_GrdnCityID3
            left join idtype g3t on g3t.id = n.Nominee_GrdnIDTypeID3
        where n.Nominee_CntInternalId = Cnt_internalId;
        return next nominee;
    elsif Action = 'AddOREdit' then
        insert into tbl_master_contactNominee (Nominee_CntInternalId,
            Nominee_IsDetails1, Nominee_Name1, Nominee_Share1, Nominee_RelationID1, Nominee_Address1,
            Nominee_CountryID1, Nominee_StateID1, Nominee_CityID1, Nominee_PinCode1, Nominee_MobilePhone1,
            Nominee_Email1, Nominee_IDTypeID1, Nominee_IDValue1, Nominee_IsMinor1, Nominee_MinorDOB1,
            Nominee_Guardian1, Nominee_GrdnAddress1, Nominee_GrdnCountryID1, Nominee_GrdnStateID1,
            Nominee_GrdnCityID1, Nominee_GrdnPinCode1, Nominee_GrdnMobilePhone1, Nominee_GrdnEmail1,
            Nominee_GrdnRelationID1, Nominee_GrdnIDTypeID1, Nominee_GrdnIDValue1, Nominee_IsDetails2,
            Nominee_Name2, Nominee_Share2, Nominee_RelationID2, Nominee_Address2, Nominee_CountryID2,
            Nominee_StateID2, Nominee_CityID2, Nominee_PinCode2, Nominee_MobilePhone2, Nominee_Email2,
            Nominee_IDTypeID2, Nominee_IDValue2, Nominee_IsMinor2, Nominee_MinorDOB2, Nominee_Guardian2,
            Nominee_GrdnAddress2, Nominee_GrdnCountryID2, Nominee_GrdnStateID2, Nominee_GrdnCityID2,
            Nominee_GrdnPinCode2, Nominee_GrdnMobilePhone2, Nominee_GrdnEmail2, Nominee_GrdnRelationID2,
            Nominee_GrdnIDTypeID2, Nominee_GrdnIDValue2, Nominee_IsDetails3, Nominee_Name3, Nominee_Share3,
            Nominee_RelationID3, Nominee_Address3, Nominee_CountryID3, Nominee_StateID3, Nominee_CityID3,
            Nominee_PinCode3, Nominee_MobilePhone3, Nominee_Email3, Nominee_IDTypeID3, Nominee_IDValue3,
            Nominee_IsMinor3, Nominee_MinorDOB3, Nominee_Guardian3, Nominee_GrdnAddress3,
            Nominee_GrdnCountryID3, Nominee_GrdnStateID3, Nominee_GrdnCityID3, Nominee_GrdnPinCode3,
            Nominee_GrdnMobilePhone3, Nominee_GrdnEmail3, Nominee_GrdnRelationID3, Nominee_GrdnIDTypeID3,
            Nominee_GrdnIDValue3, Nominee_OptedOut, Nominee_CreateUser, Nominee_CreateDate)
        values (Cnt_internalId,
            Nominee_IsDetails1, Nominee_Name1, Nominee_Share1::numeric, Nominee_Relation1::int,
            Nominee_Address1, Nominee_Country1::int, Nominee_State1::int, Nominee_City1::int,
            Nominee_PinCode1, Nominee_MobilePhone1, Nominee_Email1, Nominee_IDType1::int, Nominee_IDValue1,
            Nominee_IsMinor1, coalesce(nullif(trim(Nominee_MinorDOB1), '')::timestamp, '1900-01-01'),
            Nominee_Guardian1, Nominee_GrdnAddress1, Nominee_GrdnCountry1::int, Nominee_GrdnState1::int,
            Nominee_GrdnCity1::int, Nominee_GrdnPinCode1, Nominee_GrdnMobilePhone1, Nominee_GrdnEmail1,
            Nominee_GrdnRelation1::int, Nominee_GrdnIDType1::int, Nominee_GrdnIDValue1, Nominee_IsDetails2,
            Nominee_Name2, Nominee_Share2::numeric, Nominee_Relation2::int, Nominee_Address2,
            Nominee_Country2::int, Nominee_State2::int, Nominee_City2::int, Nominee_PinCode2,
            Nominee_MobilePhone2, Nominee_Email2, Nominee_IDType2::int, Nominee_IDValue2, Nominee_IsMinor2,
            coalesce(nullif(trim(Nominee_MinorDOB2), '')::timestamp, '1900-01-01'), Nominee_Guardian2,
            Nominee_GrdnAddress2, Nominee_GrdnCountry2::int, Nominee_GrdnState2::int, Nominee_GrdnCity2::int,
            Nominee_GrdnPinCode2, Nominee_GrdnMobilePhone2, Nominee_GrdnEmail2, Nominee_GrdnRelation2::int,
            Nominee_GrdnIDType2::int, Nominee_GrdnIDValue2, Nominee_IsDetails3, Nominee_Name3,
            Nominee_Share3::numeric, Nominee_Relation3::int, Nominee_Address3, Nominee_Country3::int,
            Nominee_State3::int, Nominee_City3::int, Nominee_PinCode3, Nominee_MobilePhone3, Nominee_Email3,
            Nominee_IDType3::int, Nominee_IDValue3, Nominee_IsMinor3,
            coalesce(nullif(trim(Nominee_MinorDOB3), '')::timestamp, '1900-01-01'), Nominee_Guardian3,
            Nominee_GrdnAddress3, Nominee_GrdnCountry3::int, Nominee_GrdnState3::int, Nominee_GrdnCity3::int,
            Nominee_GrdnPinCode3, Nominee_GrdnMobilePhone3, Nominee_GrdnEmail3, Nominee_GrdnRelation3::int,
            Nominee_GrdnIDType3::int, Nominee_GrdnIDValue3, Nominee_OptedOut, USERID, now())
        on conflict (Nominee_CntInternalId) do update set
            Nominee_IsDetails1 = excluded.Nominee_IsDetails1, Nominee_Name1 = excluded.Nominee_Name1,
            Nominee_Share1 = excluded.Nominee_Share1, Nominee_RelationID1 = excluded.Nominee_RelationID1,
            Nominee_Address1 = excluded.Nominee_Address1, Nominee_CountryID1 = excluded.Nominee_CountryID1,
            Nominee_StateID1 = excluded.Nominee_StateID1, Nominee_CityID1 = excluded.Nominee_CityID1,
            Nominee_PinCode1 = excluded.Nominee_PinCode1,
            Nominee_MobilePhone1 = excluded.Nominee_MobilePhone1, Nominee_Email1 = excluded.Nominee_Email1,
            Nominee_IDTypeID1 = excluded.Nominee_IDTypeID1, Nominee_IDValue1 = excluded.Nominee_IDValue1,
            Nominee_IsMinor1 = excluded.Nominee_IsMinor1, Nominee_MinorDOB1 = excluded.Nominee_MinorDOB1,
            Nominee_Guardian1 = excluded.Nominee_Guardian1,
            Nominee_GrdnAddress1 = excluded.Nominee_GrdnAddress1,
            Nominee_GrdnCountryID1 = excluded.Nominee_GrdnCountryID1,
            Nominee_GrdnStateID1 = excluded.Nominee_GrdnStateID1,
            Nominee_GrdnCityID1 = excluded.Nominee_GrdnCityID1,
            Nominee_GrdnPinCode1 = excluded.Nominee_GrdnPinCode1,
            Nominee_GrdnMobilePhone1 = excluded.Nominee_GrdnMobilePhone1,
            Nominee_GrdnEmail1 = excluded.Nominee_GrdnEmail1,
            Nominee_GrdnRelationID1 = excluded.Nominee_GrdnRelationID1,
            Nominee_GrdnIDTypeID1 = excluded.Nominee_GrdnIDTypeID1,
            Nominee_GrdnIDValue1 = excluded.Nominee_GrdnIDValue1,
            Nominee_IsDetails2 = excluded.Nominee_IsDetails2, Nominee_Name2 = excluded.Nominee_Name2,
            Nominee_Share2 = excluded.Nominee_Share2, Nominee_RelationID2 = excluded.Nominee_RelationID2,
            Nominee_Address2 = excluded.Nominee_Address2, Nominee_CountryID2 = excluded.Nominee_CountryID2,
            Nominee_StateID2 = excluded.Nominee_StateID2, Nominee_CityID2 = excluded.Nominee_CityID2,
            Nominee_PinCode2 = excluded.Nominee_PinCode2,
            Nominee_MobilePhone2 = excluded.Nominee_MobilePhone2, Nominee_Email2 = excluded.Nominee_Email2,
            Nominee_IDTypeID2 = excluded.Nominee_IDTypeID2, Nominee_IDValue2 = excluded.Nominee_IDValue2,
            Nominee_IsMinor2 = excluded.Nominee_IsMinor2, Nominee_MinorDOB2 = excluded.Nominee_MinorDOB2,
            Nominee_Guardian2 = excluded.Nominee_Guardian2,
            Nominee_GrdnAddress2 = excluded.Nominee_GrdnAddress2,
            Nominee_GrdnCountryID2 = excluded.Nominee_GrdnCountryID2,
            Nominee_GrdnStateID2 = excluded.Nominee_GrdnStateID2,
            Nominee_GrdnCityID2 = excluded.Nominee_GrdnCityID2,
            Nominee_GrdnPinCode2 = excluded.Nominee_GrdnPinCode2,
            Nominee_GrdnMobilePhone2 = excluded.Nominee_GrdnMobilePhone2,
            Nominee_GrdnEmail2 = excluded.Nominee_GrdnEmail2,
            Nominee_GrdnRelationID2 = excluded.Nominee_GrdnRelationID2,
            Nominee_GrdnIDTypeID2 = excluded.Nominee_GrdnIDTypeID2,
            Nominee_GrdnIDValue2 = excluded.Nominee_GrdnIDValue2,
            Nominee_IsDetails3 = excluded.Nominee_IsDetails3, Nominee_Name3 = excluded.Nominee_Name3,
            Nominee_Share3 = excluded.Nominee_Share3, Nominee_RelationID3 = excluded.Nominee_RelationID3,
            Nominee_Address3 = excluded.Nominee_Address3, Nominee_CountryID3 = excluded.Nominee_CountryID3,
            Nominee_StateID3 = excluded.Nominee_StateID3, Nominee_CityID3 = excluded.Nominee_CityID3,
            Nominee_PinCode3 = excluded.Nominee_PinCode3,
            Nominee_MobilePhone3 = excluded.Nominee_MobilePhone3, Nominee_Email3 = excluded.Nominee_Email3,
            Nominee_IDTypeID3 = excluded.Nominee_IDTypeID3, Nominee_IDValue3 = excluded.Nominee_IDValue3,
            Nominee_IsMinor3 = excluded.Nominee_IsMinor3, Nominee_MinorDOB3 = excluded.Nominee_MinorDOB3,
            Nominee_Guardian3 = excluded.Nominee_Guardian3,
            Nominee_GrdnAddress3 = excluded.Nominee_GrdnAddress3,
            Nominee_GrdnCountryID3 = excluded.Nominee_GrdnCountryID3,
            Nominee_GrdnStateID3 = excluded.Nominee_GrdnStateID3,
            Nominee_GrdnCityID3 = excluded.Nominee_GrdnCityID3,
            Nominee_GrdnPinCode3 = excluded.Nominee_GrdnPinCode3,
            Nominee_GrdnMobilePhone3 = excluded.Nominee_GrdnMobilePhone3,
            Nominee_GrdnEmail3 = excluded.Nominee_GrdnEmail3,
            Nominee_GrdnRelationID3 = excluded.Nominee_GrdnRelationID3,
            Nominee_GrdnIDTypeID3 = excluded.Nominee_GrdnIDTypeID3,
            Nominee_GrdnIDValue3 = excluded.Nominee_GrdnIDValue3,
            Nominee_OptedOut = excluded.Nominee_OptedOut,
            Nominee_LastModifyUser = excluded.Nominee_CreateUser, Nominee_LastModifyDate = now();
    elsif Action = 'DeleteNomineeDetails' then
        delete from tbl_master_contactNominee where Nominee_CntInternalId = Cnt_internalId;
    end if;
end $$;
